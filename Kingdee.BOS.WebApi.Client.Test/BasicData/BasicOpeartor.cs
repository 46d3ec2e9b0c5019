/*
 * Integration tests that save materials through K3CloudApi and then read them back, query them,
 * draft, allocate or delete them, plus two read-only queries over customers and operation logs.
 * Most tests save a new material with auto submit and audit, assert the save, and only then make
 * the follow-up call. Queries pass a QueryParam holding a form id, comma-separated field keys and
 * a filter string, and get rows back either as a table or as a typed list such as MaterialItem.
 * DeleteOperate chains a save, a status query, an optional unaudit and a delete on one material
 * number.
 */
using Kingdee.BOS.WebApi.Client.DataEntify;
using Kingdee.BOS.WebApi.DataEntities;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.WebApi.Client.Test.BasicData
{
    [TestClass]
    public class BasicOpeartor
    {
        /// <summary>
        /// This counter is separate from the one in BasicDataTest, so the two classes number their
        /// values independently.
        /// </summary>
        private static int seq = 0;

        public static string GenSeq()
        {
            // Gives a 14-digit timestamp followed by a five-digit suffix from 10000 to 19999.
            // Counter 0 gives 10000 and 42 gives 10042, and 10000 wraps back to 10000, so within
            // one second a value repeats only after 10000 calls.
            return DateTime.Now.ToString("yyyyMMddHHmmss") + ((seq++) % 10000 + 10000).ToString();
        }

        #region Method
        /// <summary>
        /// NewAPI View
        /// </summary>
        [TestMethod]
        public void NewView_Init()
        {
            K3CloudApi client = new K3CloudApi();
            // The "AU" prefix plus GenSeq gives a number that differs between calls, even within
            // the same second.
            string materialNumber = "AU" + GenSeq();
            var result = client.Save("BD_Material", new SaveParam<Material>(new Material
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FUseOrgId = new OrgBase() { FNumber = "100" },
                    FNumber = materialNumber,
                    FName = "物料名称-" + DateTime.Now.ToString("yyMMddHHmmss")
                })
            {
                IsAutoSubmitAndAudit = true
            });

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
            if (result.Result.ResponseStatus.IsSuccess)
            {
                // Reads the material back by its number in create organization "100", the
                // organization it was just saved under.
                var data = client.View("BD_MATERIAL", new OperateView()
                {
                    CreateOrgId = "100",
                    Number = materialNumber
                });

                Assert.IsTrue(data.Result.ResponseStatus.IsSuccess);
            }
        }

        /// <summary>
        /// NewAPI TableQuery
        /// </summary>
        [TestMethod]
        public void TableQuery_Init()
        {
            K3CloudApi client = new K3CloudApi();
            string materialNumber = "AU" + GenSeq();
            var result = client.Save("BD_Material", new SaveParam<Material>(new Material
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FUseOrgId = new OrgBase() { FNumber = "100" },
                    FNumber = materialNumber,
                    FName = "物料名称-" + DateTime.Now.ToString("yyMMddHHmmss")
                })
            {
                IsAutoSubmitAndAudit = true
            });

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
            if (result.Result.ResponseStatus.IsSuccess)
            {
                // The filter selects by creator id rather than by the new number. The row count
                // therefore covers every material that creator made, including this one only if
                // the saved record carries that creator.
                var data = client.ExecuteBillQueryToTable(new QueryParam()
                {
                    FormId = "BD_Material",
                    FieldKeys = "FMATERIALID,FNumber,FName,FCREATEDATE,FIsEnable",
                    FilterString = "FCREATORID=104534"
                });
                Assert.IsTrue(data.Rows.Count > 0);
            }
        }

        /// <summary>
        /// NewAPI ModelQuery
        /// </summary>
        [TestMethod]
        public void ModelQuery_Init()
        {
            K3CloudApi client = new K3CloudApi();
            string materialNumber = "AU" + GenSeq();
            var result = client.Save("BD_Material", new SaveParam<Material>(new Material
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FUseOrgId = new OrgBase() { FNumber = "100" },
                    FNumber = materialNumber,
                    FName = "物料名称-" + DateTime.Now.ToString("yyMMddHHmmss")
                })
            {
                IsAutoSubmitAndAudit = true
            });

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
            if (result.Result.ResponseStatus.IsSuccess)
            {
                // Runs the same query as TableQuery_Init, but returns the rows as MaterialItem
                // objects instead of a table.
                var list = client.ExecuteBillQuery<MaterialItem>(new QueryParam()
                {
                    FormId = "BD_Material",
                    FieldKeys = "FMATERIALID,FNumber,FName,FCREATEDATE,FIsEnable",
                    FilterString = "FCREATORID=104534"
                });

                Assert.IsTrue(list.Count > 0);
            }
        }

        /// <summary>
        /// 实体集合读取
        /// </summary>
        [TestMethod]
        public void DemoQuery_Init()
        {
            K3CloudApi client = new K3CloudApi();
            string strwhere = "FModifyDate>'2019-08-14'";
            // Returns at most the first five customers modified after the date in the filter,
            // sorted by number in ascending order and starting from row 0. ClientInfo receives the
            // seven requested fields.
            var lst = client.ExecuteBillQuery<ClientInfo>(new QueryParam()
            {
                FieldKeys = "FNumber,FCUSTID,FTEL,FTAXREGISTERCODE,FADDRESS,FMODIFYDATE,FCREATEDATE",
                FilterString = strwhere,
                FormId = "BD_Customer",
                Limit = 5,
                OrderString = "FNumber ASC",
                StartRow = 0
            });
            Assert.IsTrue(lst.Count > 0);
        }

        [TestMethod]
        public void OperateLogQuery_Init()
        {
            K3CloudApi client = new K3CloudApi();
            string strwhere = "FDATETIME>'2019-08-26'";
            // Reads up to 100 operation-log descriptions recorded after the filter date, oldest
            // first.
            var operLst = client.ExecuteBillQuery<OperateLog>(new QueryParam()
            {
                FieldKeys = "FDescription",
                FilterString = strwhere,
                FormId = "BOS_OperateLog",
                Limit = 100, OrderString = "FDatetime ASC", StartRow = 0

            });
            Assert.IsTrue(operLst.Count > 0);
        }

        #region Material
        /// <summary>
        /// 添加物料
        /// </summary>
        [TestMethod]
        public void Material_Add()
        {
            K3CloudApi client = new K3CloudApi();
            string materialName = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            string materialNumber = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            // Uses organization "101" as both the create and the use organization, unlike the
            // "100" used by the other tests in this class.
            var result = client.Save("BD_Material", new SaveParam<Material>(new Material
                {
                    FCreateOrgId = new OrgBase() { FNumber = "101" },
                    FUseOrgId = new OrgBase() { FNumber = "101" },
                    FNumber = materialNumber,
                    FName = materialName
                })
            {
                IsAutoSubmitAndAudit = true
            });

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Material_Draft()
        {
            K3CloudApi client = new K3CloudApi();
            string materialName = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            string materialNumber = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            // Draft wraps the material in a DraftParam instead of a SaveParam, and no submit or
            // audit option is set.
            var result = client.Draft("BD_Material", new DraftParam<Material>(new Material
                {
                    FCreateOrgId = new OrgBase() { FNumber = "101" },
                    FUseOrgId = new OrgBase() { FNumber = "101" },
                    FNumber = materialNumber,
                    FName = materialName
                }));

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Allocate_fenpei()
        {
            K3CloudApi client = new K3CloudApi();

            // PkIds names the material by internal id "319013", and TOrgIds lists the two target
            // organizations separated by a comma. The material must already exist under that id.
            var result = client.Allocate("BD_Material", new AllocateParam()
            {
                PkIds = "319013",
                TOrgIds = "104,1001"
            });

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void DeleteOperate()
        {
            K3CloudApi client = new K3CloudApi();
            // The demo material to delete is saved and audited here first, in organization "101"
            // as Material_Add does, so the query below finds it.
            string materialName = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            string materialNumber = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            OperatorResult result = client.Save("BD_Material", new SaveParam<Material>(new Material
                {
                    FCreateOrgId = new OrgBase() { FNumber = "101" },
                    FUseOrgId = new OrgBase() { FNumber = "101" },
                    FNumber = materialNumber,
                    FName = materialName
                })
            {
                IsAutoSubmitAndAudit = true
            });
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
            // Single quotes in the number are doubled so the filter literal stays well formed. For
            // example, a number ab'c becomes the literal 'ab''c'.
            string strWhere = string.Format("FNUMBER ='{0}'", materialNumber.Replace("'", "''"));
            // ResponseStatus serves as the row type here because it exposes FDocumentStatus, the
            // only field requested.
            var resultList = client.ExecuteBillQuery<ResponseStatus>(new QueryParam
            {
                FormId = "BD_MATERIAL",
                FieldKeys = "FDocumentStatus",
                FilterString = strWhere
            });
            // Takes the first row, so the code expects the query to find the material that was
            // just saved.
            string docStatus = resultList[0].FDocumentStatus;
            // Only a record whose status is "C" is unaudited before the delete; a record in any
            // other status goes straight to the delete.
            if (docStatus.Equals("C"))
            {
                client.UnAudit("BD_MATERIAL", new OperateParam()
                {
                    Numbers = new string[] { materialNumber }
                });
            }
            // The delete is scoped to create organization "101", where the demo material is saved.
            result = client.Delete("BD_MATERIAL", new OperateParam()
            {
                CreateOrgId = "101",
                Numbers = new string[] { materialNumber }
            });

            // The final assertion rests only on the delete's response, and the unaudit reply is
            // never checked.
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        #endregion

        #endregion

        #region Model

        /// <summary>
        /// Row type for ModelQuery_Init: Material plus properties for the FMATERIALID and
        /// FCREATEDATE field keys that the query requests.
        /// </summary>
        public class MaterialItem : Material
        {
            /// <summary>
            /// Receives the internal material id returned under the FMATERIALID key.
            /// </summary>
            public long FMATERIALID { get; set; }

            public DateTime FCREATEDATE { get; set; }
        }

        
        #endregion
    }
}
