/*
 * A top-level program whose return value is the exit code: 1 as soon as login or a save fails, 0
 * after both materials are saved and read.
 */
using System;
using Kingdee.BOS.WebApi.Client;
using Kingdee.BOS.WebApi.Client.DataEntify;
using Kingdee.BOS.WebApi.DataEntities;

// Logs in with appsettings.json, saves two materials in organisation 100 and reads them back.
K3CloudApi client = new K3CloudApi();
ResultInfo login = client.CheckAuthInfo();
if (!login.ResponseStatus.IsSuccess)
{
    Console.WriteLine("Login failed");
    return 1;
}
Console.WriteLine("Login passed");

// Two or more arguments replace the default names, and only the first two are used. A single
// argument is ignored.
string[] names = args.Length >= 2 ? args : new string[] { "Example material A", "Example material B" };
for (int i = 0; i < 2; i++)
{
    OperatorResult saved = client.Save("BD_MATERIAL", new SaveParam<Material>(new Material()
        {
            FCreateOrgId = new OrgBase() { FNumber = "100" },
            FUseOrgId = new OrgBase() { FNumber = "100" },
            FName = names[i]
        }));
    if (!saved.Result.ResponseStatus.IsSuccess)
    {
        Console.WriteLine("Save failed");
        return 1;
    }
    // The save sent no number, so the number the server gave is read from the answer's Data.
    string number = saved.Result.Data.ToObject<Material>().FNumber;
    // Quotes in the number are doubled so that the filter keeps the number as one quoted value.
    foreach (Material material in client.ExecuteBillQuery<Material>(new QueryParam()
        {
            FormId = "BD_MATERIAL",
            FieldKeys = "FNumber,FName",
            FilterString = string.Format("FNUMBER = '{0}'", number.Replace("'", "''"))
        }))
    {
        Console.WriteLine(material.FNumber + "  " + material.FName);
    }
}
return 0;
