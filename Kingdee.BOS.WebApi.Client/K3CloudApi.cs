using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Kingdee.BOS.WebApi.Client.DataEntify;
using Kingdee.BOS.WebApi.Client.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS.WebApi.Client
{
    /// <summary>
    /// How a call is made: every call waits for the server's answer.
    /// </summary>
    public enum InvokeMode
    {
        Synchronous
    }

    /// <summary>
    /// Client of the ERP server's web API. It reads ServerUrl, AcctID, UserName and Password from the
    /// appsettings.json beside the running program, logs in before its first call and keeps the
    /// session cookie for the calls after it.
    /// </summary>
    public class K3CloudApi
    {
        // Models are sent without their null properties, and null answers leave a property as it is.
        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        });

        private readonly HttpClient http = new HttpClient();
        private readonly JObject settings;
        private ResultInfo login;

        public K3CloudApi()
        {
            settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
        }

        /// <summary>
        /// Logs in with the account of appsettings.json; the password goes encrypted with the
        /// server's public key.
        /// </summary>
        public ResultInfo CheckAuthInfo()
        {
            string publicKeyInfo = (string)Post("GetPublicKeyInfo", new JObject());
            login = Post("Login", new JObject
            {
                ["AcctID"] = settings["AcctID"],
                ["UserName"] = settings["UserName"],
                ["Password"] = DataSecurityUtil.CipherText((string)settings["Password"], publicKeyInfo)
            })["Result"].ToObject<ResultInfo>(serializer);
            return login;
        }

        public OperatorResult Save<T>(string formId, SaveParam<T> param, InvokeMode mode = InvokeMode.Synchronous)
        {
            return Execute("Save", formId, param);
        }

        public OperatorResult BatchSave<T>(string formId, BatchSave<T> param, InvokeMode mode = InvokeMode.Synchronous)
        {
            return Execute("BatchSave", formId, param);
        }

        /// <summary>
        /// Saves a draft: no validation, no submit and no audit.
        /// </summary>
        public OperatorResult Draft<T>(string formId, DraftParam<T> param)
        {
            return Execute("Draft", formId, param);
        }

        public OperatorResult Submit(string formId, OperateParam param)
        {
            return Execute("Submit", formId, param);
        }

        public OperatorResult Aduit(string formId, OperateParam param)
        {
            return Execute("Audit", formId, param);
        }

        public OperatorResult UnAudit(string formId, OperateParam param)
        {
            return Execute("UnAudit", formId, param);
        }

        public OperatorResult Delete(string formId, OperateParam param)
        {
            return Execute("Delete", formId, param);
        }

        /// <summary>
        /// Reads one record by number; the record comes back in Result.Data.
        /// </summary>
        public OperatorResult View(string formId, OperateView param)
        {
            return Execute("View", formId, param);
        }

        public OperatorResult Allocate(string formId, AllocateParam param)
        {
            return Execute("Allocate", formId, param);
        }

        public OperatorResult Push(string formId, PushParam param)
        {
            return Execute("Push", formId, param);
        }

        /// <summary>
        /// Maps each row onto T by field key, without regard to case.
        /// </summary>
        public List<T> ExecuteBillQuery<T>(QueryParam param)
        {
            string[] keys = FieldKeys(param);
            return Query(param)
                .Select(row => new JObject(keys.Select((key, i) => new JProperty(key, row[i]))).ToObject<T>(serializer))
                .ToList();
        }

        /// <summary>
        /// Gives the rows as a table with one column per field key.
        /// </summary>
        public DataTable ExecuteBillQueryToTable(QueryParam param)
        {
            var table = new DataTable(param.FormId);
            foreach (string key in FieldKeys(param))
            {
                table.Columns.Add(key, typeof(object));
            }
            foreach (JToken row in Query(param))
            {
                table.Rows.Add(row.Select(value => value is JValue plain ? plain.Value ?? DBNull.Value : value.ToString()).ToArray());
            }
            return table;
        }

        private static string[] FieldKeys(QueryParam param)
        {
            return param.FieldKeys.Split(',').Select(key => key.Trim()).ToArray();
        }

        /// <summary>
        /// The rows of a query, each an array in FieldKeys order; a refused query throws with the
        /// server's message.
        /// </summary>
        private JArray Query(QueryParam param)
        {
            JToken answer = Send("ExecuteBillQuery", param.FormId, param);
            if (answer is JArray rows)
            {
                return rows;
            }
            throw new Exception((string)answer.SelectToken("Result.ResponseStatus.Message"));
        }

        private OperatorResult Execute(string operation, string formId, object param)
        {
            return Send(operation, formId, param).ToObject<OperatorResult>(serializer);
        }

        private JToken Send(string operation, string formId, object param)
        {
            if (login == null)
            {
                CheckAuthInfo();
            }
            return Post(operation, new JObject
            {
                ["FormId"] = formId,
                ["Data"] = JToken.FromObject(param, serializer)
            });
        }

        private JToken Post(string operation, JObject body)
        {
            var content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = http.PostAsync((string)settings["ServerUrl"] + operation, content).GetAwaiter().GetResult();
            return JToken.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }
    }
}
