// Stand-in for the ERP server that K3CloudApi talks to, for the tests and the example on this
// machine: it is not the real server. It keeps its records in memory, starting from seed.json
// beside it, and listens on http://127.0.0.1:8090/. Form ids and field keys are kept in upper case,
// so they match without regard to case.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

JObject seed = Read(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
JObject forms = (JObject)seed["FORMS"];
var sessions = new Dictionary<string, long>();
long nextId = 1000001;
using RSA rsa = RSA.Create(2048);
string publicKeyInfo = ToCipherText(Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo()));

var app = WebApplication.Create(args);
app.MapPost("/{operation}", async (string operation, HttpContext context) =>
{
    JObject body = Read(await new StreamReader(context.Request.Body).ReadToEndAsync());
    lock (forms)
    {
        return Results.Content(Handle(operation.ToUpperInvariant(), body, context).ToString(Formatting.None), "application/json");
    }
});
app.Run("http://127.0.0.1:8090");

JToken Handle(string operation, JObject body, HttpContext context)
{
    if (operation == "GETPUBLICKEYINFO")
    {
        return publicKeyInfo;
    }
    try
    {
        long userId = 0;
        if (operation != "LOGIN" && !sessions.TryGetValue(context.Request.Cookies["session"] ?? "", out userId))
        {
            throw new InvalidOperationException("Not logged in.");
        }
        string formId = ((string)body["FORMID"] ?? "").ToUpperInvariant();
        JObject data = body["DATA"] as JObject ?? new JObject();
        JToken result = operation switch
        {
            "LOGIN" => Login(body, context),
            "SAVE" => Create(formId, data["MODEL"], userId, (bool?)data["ISAUTOSUBMITANDAUDIT"] == true ? "C" : "A"),
            "BATCHSAVE" => data["MODEL"] is JArray { Count: > 0 } models && models.All(model => model is JObject)
                ? new JArray(models.Select(model => Create(formId, model, userId, "A")))
                : throw new InvalidOperationException("The models are missing."),
            "DRAFT" => Create(formId, data["MODEL"], userId, "Z"),
            "SUBMIT" => Change(formId, data, "AD", "B"),
            "AUDIT" => Change(formId, data, "B", "C"),
            "UNAUDIT" => Change(formId, data, "C", "D"),
            "DELETE" => Change(formId, data, "ADZ", null),
            "VIEW" => Find(formId, (string)data["NUMBER"], (string)data["CREATEORGID"]),
            "ALLOCATE" => Allocate(formId, data),
            "PUSH" => Push(formId, data, userId),
            "EXECUTEBILLQUERY" => Query(data),
            _ => throw new InvalidOperationException("Unknown operation " + operation + ".")
        };
        Log((operation + " " + formId).Trim());
        return operation == "EXECUTEBILLQUERY" ? result : Answer(true, null, result);
    }
    catch (Exception e)
    {
        Console.WriteLine(operation + " refused: " + e.Message);
        return Answer(false, e.Message, null);
    }
}

JToken Login(JObject body, HttpContext context)
{
    byte[] cipher = Convert.FromBase64String((string)body["PASSWORD"] ?? "");
    string password = Encoding.UTF8.GetString(rsa.Decrypt(cipher, RSAEncryptionPadding.OaepSHA256));
    JObject user = (JObject)seed["USER"];
    if ((string)body["ACCTID"] != (string)seed["ACCTID"] || (string)body["USERNAME"] != (string)user["USERNAME"] || password != (string)user["PASSWORD"])
    {
        throw new InvalidOperationException("The account, user name or password is wrong.");
    }
    string session = Guid.NewGuid().ToString("N");
    sessions[session] = (long)user["USERID"];
    context.Response.Cookies.Append("session", session);
    return null;
}

JObject Create(string formId, JToken model, long userId, string status)
{
    if (model is not JObject given)
    {
        throw new InvalidOperationException("The model is missing.");
    }
    var record = (JObject)given.DeepClone();
    long id = nextId++;
    string now = Now();
    record[Key(formId)] = id;
    record[NumberField(formId)] ??= ((string)seed["NUMBERPREFIXES"][formId] ?? formId) + id;
    record["FDOCUMENTSTATUS"] = status;
    record["FCREATORID"] = userId;
    record["FCREATEDATE"] = now;
    record["FMODIFYDATE"] = now;
    Form(formId).Add(record);
    return record;
}

// Moves the numbered records from one of the states in "from" to "to"; no "to" deletes them.
JToken Change(string formId, JObject data, string from, string to)
{
    List<JObject> records = Numbers(data).Select(number => Find(formId, number, (string)data["CREATEORGID"])).ToList();
    JObject wrong = records.FirstOrDefault(record => !from.Contains((string)record["FDOCUMENTSTATUS"]));
    if (wrong != null)
    {
        throw new InvalidOperationException($"{formId} {wrong[NumberField(formId)]} is in state {wrong["FDOCUMENTSTATUS"]}.");
    }
    foreach (JObject record in records)
    {
        if (to == null)
        {
            record.Remove();
        }
        else
        {
            record["FDOCUMENTSTATUS"] = to;
            record["FMODIFYDATE"] = Now();
        }
    }
    return null;
}

// A copy of each PkIds record for each TOrgIds organisation, used there.
JToken Allocate(string formId, JObject data)
{
    string key = Key(formId);
    List<JObject> sources = List(data["PKIDS"]).Select(pkId => Form(formId).OfType<JObject>().FirstOrDefault(record => Text(record[key]) == pkId)
        ?? throw new InvalidOperationException($"{formId} {pkId} is not found.")).ToList();
    string[] orgIds = List(data["TORGIDS"]);
    if (sources.Count == 0 || orgIds.Length == 0)
    {
        throw new InvalidOperationException("PkIds and TOrgIds are both needed.");
    }
    foreach (JObject source in sources)
    {
        foreach (string orgId in orgIds)
        {
            var copy = (JObject)source.DeepClone();
            copy[key] = nextId++;
            copy["FUSEORGID"] = new JObject { ["FNUMBER"] = orgId };
            Form(formId).Add(copy);
        }
    }
    return null;
}

// Each numbered, audited source bill becomes a new target bill by the rule.
JToken Push(string formId, JObject data, long userId)
{
    var rule = seed["PUSHRULES"][((string)data["RULEID"] ?? "").ToUpperInvariant()] as JObject;
    if (rule == null || (string)rule["SOURCE"] != formId)
    {
        throw new InvalidOperationException($"No rule {data["RULEID"]} pushes {formId}.");
    }
    List<JObject> sources = Numbers(data).Select(number => Find(formId, number, null)).ToList();
    JObject unaudited = sources.FirstOrDefault(source => (string)source["FDOCUMENTSTATUS"] != "C");
    if (unaudited != null)
    {
        throw new InvalidOperationException($"{formId} {unaudited[NumberField(formId)]} is not audited.");
    }
    string target = (string)rule["TARGET"];
    return new JArray(sources.Select(source =>
    {
        var bill = (JObject)source.DeepClone();
        bill.Remove(Key(formId));
        bill.Remove(NumberField(formId));
        if (!string.IsNullOrEmpty((string)data["TARGETBILLTYPEID"]))
        {
            bill["FBILLTYPEID"] = new JObject { ["FNUMBER"] = data["TARGETBILLTYPEID"] };
        }
        return Create(target, bill, userId, "A");
    }));
}

// Rows of FieldKeys values, filtered by "Field op value", ordered by "Field ASC|DESC" and paged.
JArray Query(JObject query)
{
    string formId = ((string)query["FORMID"] ?? "").ToUpperInvariant();
    IEnumerable<JObject> rows = Form(formId).OfType<JObject>();
    string filter = (string)query["FILTERSTRING"];
    if (!string.IsNullOrWhiteSpace(filter))
    {
        // This stub reads only a single comparison of one field with a quoted text or a number,
        // and refuses anything else, such as AND, OR, LIKE or IN. The real server's FilterString
        // takes a SQL-style condition that can join several comparisons.
        Match match = Regex.Match(filter, @"^\s*(\w+)\s*(<>|>=|<=|=|>|<)\s*('(?:[^']|'')*'|-?\d+(?:\.\d+)?)\s*$");
        if (!match.Success)
        {
            throw new InvalidOperationException("The FilterString cannot be read: " + filter);
        }
        string field = match.Groups[1].Value.ToUpperInvariant(), op = match.Groups[2].Value, value = match.Groups[3].Value;
        if (value.StartsWith('\''))
        {
            value = value[1..^1].Replace("''", "'");
        }
        rows = rows.Where(row => Text(row[field]) is string text && op switch
        {
            "=" => Compare(text, value) == 0,
            "<>" => Compare(text, value) != 0,
            ">" => Compare(text, value) > 0,
            "<" => Compare(text, value) < 0,
            ">=" => Compare(text, value) >= 0,
            _ => Compare(text, value) <= 0
        });
    }
    string order = (string)query["ORDERSTRING"];
    if (!string.IsNullOrWhiteSpace(order))
    {
        Match match = Regex.Match(order, @"^\s*(\w+)(?:\s+(ASC|DESC))?\s*$", RegexOptions.IgnoreCase);
        if (!match.Success)
        {
            throw new InvalidOperationException("The OrderString cannot be read: " + order);
        }
        string field = match.Groups[1].Value.ToUpperInvariant();
        var comparer = Comparer<string>.Create(Compare);
        rows = match.Groups[2].Value.ToUpperInvariant() == "DESC"
            ? rows.OrderByDescending(row => Text(row[field]), comparer)
            : rows.OrderBy(row => Text(row[field]), comparer);
    }
    rows = rows.Skip((int?)query["STARTROW"] ?? 0);
    int limit = (int?)query["LIMIT"] ?? 0;
    if (limit > 0)
    {
        rows = rows.Take(limit);
    }
    string[] keys = List(query["FIELDKEYS"]).Select(key => key.ToUpperInvariant()).ToArray();
    return new JArray(rows.Select(row => new JArray(keys.Select(key => row[key]))).ToList());
}

JObject Find(string formId, string number, string createOrgId)
{
    return Form(formId).OfType<JObject>().FirstOrDefault(record => Text(record[NumberField(formId)]) == number
            && (string.IsNullOrEmpty(createOrgId) || Text(record["FCREATEORGID"]?["FNUMBER"]) == createOrgId))
        ?? throw new InvalidOperationException($"{formId} {number} is not found.");
}

void Log(string description)
{
    Console.WriteLine(description);
    Form("BOS_OPERATELOG").Add(new JObject
    {
        ["FID"] = nextId++,
        ["FDESCRIPTION"] = description,
        ["FDATETIME"] = Now()
    });
}

JObject Answer(bool success, string message, JToken data)
{
    return new JObject
    {
        ["Result"] = new JObject
        {
            ["ResponseStatus"] = new JObject { ["IsSuccess"] = success, ["Message"] = message },
            ["Data"] = data
        }
    };
}

JArray Form(string formId) => (JArray)(forms[formId] ??= new JArray());

string Key(string formId) => (string)seed["PRIMARYKEYS"][formId] ?? "FID";

string NumberField(string formId) => (string)seed["NUMBERFIELDS"][formId] ?? "FNUMBER";

string[] Numbers(JObject data) => data["NUMBERS"] is JArray { Count: > 0 } numbers
    ? numbers.Select(number => (string)number).ToArray()
    : throw new InvalidOperationException("The numbers are missing.");

string[] List(JToken text) => ((string)text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

// Dates are kept as this text, so that filters and orders compare them as ordinal text.
string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

string Text(JToken token) => token is JValue { Value: not null } value ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : null;

// Numbers compare as numbers, all else as ordinal text.
int Compare(string left, string right)
{
    return decimal.TryParse(left, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal x)
        && decimal.TryParse(right, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal y)
        ? x.CompareTo(y)
        : string.CompareOrdinal(left, right);
}

// Reads JSON with every object key in upper case and dates left as text.
JObject Read(string text)
{
    var reader = new JsonTextReader(new StringReader(text.Length == 0 ? "{}" : text)) { DateParseHandling = DateParseHandling.None };
    return (JObject)Upper(JToken.ReadFrom(reader));
}

JToken Upper(JToken token) => token switch
{
    JObject item => new JObject(item.Properties().Select(property => new JProperty(property.Name.ToUpperInvariant(), Upper(property.Value)))),
    JArray items => new JArray(items.Select(Upper)),
    _ => token
};

// Encodes text the way the client's DataSecurityUtil decodes it: each UTF-16 unit becomes two
// chars whose low bytes carry its four nibbles in the order the client reads them back.
string ToCipherText(string text) => string.Concat(text.Select(c => new string(new[] { (char)((c & 0xF0) | (c >> 12)), (char)(((c >> 4) & 0xF0) | (c & 0x0F)) })));
