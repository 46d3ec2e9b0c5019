/*
 * Tests against the server named in appsettings.json. One test saves a material under a new number
 * and moves it through submit, audit, unaudit and delete, checking IsSuccess after each call.
 * Another checks that a filter the server refuses makes ExecuteBillQuery throw with a message that
 * contains the filter. A third checks the letter case of Hex.ToHexString's output.
 */
using System;
using Kingdee.BOS.WebApi.Client.DataEntify;
using Kingdee.BOS.WebApi.Client.Utils;
using Kingdee.BOS.WebApi.DataEntities;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Kingdee.BOS.WebApi.Client.Test.BasicData
{
    /// <summary>
    /// A material's whole life by its own number, a query the server refuses, and Hex.
    /// </summary>
    [TestClass]
    public class LifecycleTest
    {
        [TestMethod]
        public void Material_Lifecycle()
        {
            K3CloudApi client = new K3CloudApi();
            // The millisecond time stamp gives each run its own number, so the steps below act on
            // the record this run saved and not on one left by an earlier run.
            string materialNumber = "LC" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            var save = client.Save("BD_MATERIAL", new SaveParam<Material>(new Material()
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FUseOrgId = new OrgBase() { FNumber = "100" },
                    FNumber = materialNumber,
                    FName = "Lifecycle " + materialNumber
                }));
            Assert.IsTrue(save.Result.ResponseStatus.IsSuccess);

            // One OperateParam drives every step, and CreateOrgId "100" matches the organisation
            // the material was saved under.
            var numbers = new OperateParam() { CreateOrgId = "100", Numbers = new string[] { materialNumber } };
            Assert.IsTrue(client.Submit("BD_MATERIAL", numbers).Result.ResponseStatus.IsSuccess);
            // Aduit is the client's own method name; it sends the Audit operation.
            Assert.IsTrue(client.Aduit("BD_MATERIAL", numbers).Result.ResponseStatus.IsSuccess);
            // Unaudit comes before delete so that the record has left the audited state when
            // delete is asked for.
            Assert.IsTrue(client.UnAudit("BD_MATERIAL", numbers).Result.ResponseStatus.IsSuccess);
            Assert.IsTrue(client.Delete("BD_MATERIAL", numbers).Result.ResponseStatus.IsSuccess);
            // The record is gone, so a second delete is refused.
            Assert.IsFalse(client.Delete("BD_MATERIAL", numbers).Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Query_RefusedFilter()
        {
            K3CloudApi client = new K3CloudApi();
            // LIKE with no operand is not a readable condition, so the server answers with a
            // status and not with rows.
            string filter = "FNUMBER LIKE";
            var error = Assert.Throws<Exception>(() => client.ExecuteBillQuery<Material>(new QueryParam
            {
                FormId = "BD_MATERIAL",
                FieldKeys = "FNumber,FName",
                FilterString = filter
            }));
            // The server's refusal message is expected to quote the filter it could not read.
            Assert.Contains(filter, error.Message);
        }

        [TestMethod]
        public void Hex_ToHexString()
        {
            byte[] data = new byte[] { 0x0A, 0xFF };
            // Each byte becomes two hex digits: 0x0A gives "0a" and 0xFF gives "ff", in lower case
            // unless false is passed.
            Assert.AreEqual("0aff", Hex.ToHexString(data));
            Assert.AreEqual("0AFF", Hex.ToHexString(data, false));
        }
    }
}
