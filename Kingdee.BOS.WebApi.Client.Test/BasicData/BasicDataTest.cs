/*
 * Integration tests that each build a K3CloudApi client and send records to the server: customers,
 * employees, departments, posts, new staff, operators, materials and sales orders, then push an
 * existing sales order onward. Each test fills an entity with organization and reference numbers,
 * wraps it in a SaveParam, BatchSave or PushParam, and asserts on ResponseStatus.IsSuccess of the
 * reply. Several tests share the hard-coded number "No0827", so the employee, new-staff, operator
 * and sales-order tests refer to the same records by number. Where IsAutoSubmitAndAudit is false,
 * some tests call Submit and then Aduit themselves after a successful save, while the others leave
 * the record as saved.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS.WebApi.Client;
using Kingdee.BOS.WebApi.Client.DataEntify;
using Kingdee.BOS.WebApi.DataEntities;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Kingdee.BOS.WebApi.Client.Test.BasicData
{
    [TestClass]
    public class BasicDataTest
    {
        /// <summary>
        /// Counter shared by every GenSeq call in this class; it starts at 0 when the class loads
        /// and only grows, so suffixes stay distinct within one run.
        /// </summary>
        private static int seq = 0;
        public static string GenSeq()
        {
            // Appends the counter to a 14-digit timestamp, so two calls in the same second still
            // differ: the first call ends in 0, the next in 1. The suffix has no fixed width, so
            // results grow longer as the counter passes 9, 99 and so on.
            return DateTime.Now.ToString("yyyyMMddHHmmss") + (seq++).ToString();
        }

        [TestMethod]
        public void Customer_Init()
        {
            K3CloudApi client = new K3CloudApi();
            var result = client.Save("BD_Customer", new SaveParam<Customer>(new Customer()
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FName = "Customer_0911"
                })
            {
                // The customer is left in its saved state, because nothing in this test submits or
                // audits it.
                IsAutoSubmitAndAudit = false
            }, InvokeMode.Synchronous);
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Empinfo_Init()
        {
            K3CloudApi client = new K3CloudApi();
            // The "z" prefix plus a yyMMddHHmmss stamp gives a new name each second, but the staff
            // number stays fixed, so reruns save different names under the same staff number.
            string empinfoName = "z" + DateTime.Now.ToString("yyMMddHHmmss");
            string staffNumber = "No0827";

            var result = client.Save("BD_Empinfo", new SaveParam<Empinfo>(new Empinfo()
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FName = empinfoName,
                    FStaffNumber = staffNumber
                })
            {
                IsAutoSubmitAndAudit = false
            });

            // Submit and audit run only after a successful save and find the record by staff
            // number. Their replies are not checked, so the assertion below reflects the save
            // alone.
            if (result.Result.ResponseStatus.IsSuccess)
            {
                client.Submit("BD_Empinfo", new OperateParam()
                {
                    Numbers = new string[] { staffNumber }
                });
                client.Aduit("BD_Empinfo", new OperateParam()
                {
                    Numbers = new string[] { staffNumber }
                });
            }

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Department_Init()
        { 
            K3CloudApi client = new K3CloudApi();
            var result = client.Save("BD_Department", new SaveParam<Department>(new Department()
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FName = "财务部"
                })
            {
                // With auto submit and audit on, the department is saved, submitted and audited in
                // one call, so this test makes no follow-up calls.
                IsAutoSubmitAndAudit = true
            });
             Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Job_Init()
        {
            K3CloudApi client = new K3CloudApi();
            // The post is valid from now until ten days later, and both dates are sent as
            // "yyyy-MM-dd HH:mm:ss" strings. For example, a run at 09:00 gets a lapse date ten
            // days on, also at 09:00.
            DateTime lapseTime = DateTime.Now.AddDays(10);
            // FDept refers to department "BM000004" by number, the same department NewStaff_Init
            // assigns the new staff member to.
            var result = client.Save("HR_ORG_HRPOST", new SaveParam<HrOrgHrpost>(new HrOrgHrpost()
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FName = "初级财务",
                    FDept = new OrgBase() { FNumber = "BM000004" },
                    FEffectDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    FLapseDate = lapseTime.ToString("yyyy-MM-dd HH:mm:ss")
                })
            {
                IsAutoSubmitAndAudit = true
            });
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void NewStaff_Init()
        {
            K3CloudApi client = new K3CloudApi();
            // The one number fills the bill number, person, staff number and employee references,
            // tying this record to the employee Empinfo_Init saves under the same staff number.
            string staffNumber = "No0827";
            var result = client.Save("BD_NEWSTAFF", new SaveParam<NewStaff>(new NewStaff()
                {
                    //创建组织
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    //编码
                    FNumber = staffNumber,
                    //人员
                    FPerson = new OrgBase() { FNumber = staffNumber },
                    //员工编码
                    FStaffNumber = staffNumber,
                    // 员工
                    FEmpInfoId = new OrgBase() { FNumber = staffNumber },
                    //部门
                    FDept = new OrgBase() { FNumber = "BM000004" },
                    //职位
                    FPosition = new OrgBase() { FNumber = "GW000007" },
                    //入职日期
                    FStartDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                })
            {
                IsAutoSubmitAndAudit = false
            });

            // As in Empinfo_Init, submit and audit follow only a successful save, and their
            // results are not asserted.
            if (result.Result.ResponseStatus.IsSuccess)
            {
                client.Submit("BD_NEWSTAFF", new OperateParam()
                {
                    Numbers = new string[] { staffNumber }
                });

                client.Aduit("BD_NEWSTAFF", new OperateParam()
                {
                    Numbers = new string[] { staffNumber }
                });
            }
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Operator_Init()
        {
            K3CloudApi client = new K3CloudApi();
            string staffNumber = "No0827";
            // Registers staff "No0827" as an operator of type "XSY" in business organization
            // "100". The type is set both on the header and on the single entry row.
            var result = client.Save("BD_OPERATOR", new SaveParam<OperatorData>(new OperatorData()
                {
                    FOperatorType = "XSY",
                    FEntity = new List<FEntityItem>()
                    {
                        new FEntityItem(){
                            FOperatorType_ETY="XSY",
                            FBizOrgId=new OrgBase(){FNumber="100"},
                            FStaffId=new OrgBase(){FNumber=staffNumber}
                        }
                    }
                })
            {
                IsAutoSubmitAndAudit = false
            });
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void NewAPI_Init()
        {
            K3CloudApi client = new K3CloudApi();
            string materialName = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            // Number and name are built from the same prefix and stamp, so they normally match.
            // The stamp changes each second, which keeps reruns from reusing a number.
            string materialNumber = "Demo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
            var result = client.Save("BD_Material", new SaveParam<Material>(new Material
                {
                    FNumber = materialNumber,
                    FName = materialName
                })
            {
                IsAutoSubmitAndAudit = false
            }, InvokeMode.Synchronous);
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void NewBatchAPI_Init()
        {
            K3CloudApi client = new K3CloudApi();
            var materials = new List<Material>();
            // Builds twenty materials, and each one calls GenSeq twice. A material's number and
            // name therefore carry different counter values: for example, the first gets suffixes
            // 0 and 1, and the second gets 2 and 3.
            for (int i = 0; i < 20; i++)
            {
                materials.Add(new Material
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FUseOrgId = new OrgBase() { FNumber = "100" },
                    FNumber = "新物料名称-" + GenSeq(),
                    FName = "新物料名称-" + GenSeq()
                });
            }

            // All twenty materials go to the server in one BatchSave request, and the test asserts
            // only the overall ResponseStatus.
            var result = client.BatchSave("BD_Material",
                new BatchSave<Material>(materials), InvokeMode.Synchronous);

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void CustomerSave_Init()
        {
            K3CloudApi client = new K3CloudApi();
            // Sends the same request as Customer_Init, including the fixed name "Customer_0911".
            var result = client.Save("BD_Customer", new SaveParam<Customer>(new Customer()
                {
                    FCreateOrgId = new OrgBase() { FNumber = "100" },
                    FName = "Customer_0911"
                })
            {
                IsAutoSubmitAndAudit = false
            }, InvokeMode.Synchronous);
            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        #region 2018/5/21
        /// <summary>
        /// NewAPI Material
        /// </summary>
        [TestMethod]
        public void NewAPI_MaterialSave()
        {
            K3CloudApi client = new K3CloudApi();
            var msg = new System.Text.StringBuilder();
            //判断是否认证 
            var authInfo = client.CheckAuthInfo();
            // The material is saved only when the credentials check succeeds. Otherwise the test
            // fails at once with the message in msg and sends no save.
            if (authInfo.ResponseStatus.IsSuccess)
            {
                string materialNumber = "zdemo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");
                string materialName = "zdemo物料名称-" + DateTime.Now.ToString("yyMMddHHmmss");

                var result = client.Save("BD_Material", new SaveParam<Material>(new Material
                    {
                        FCreateOrgId = new OrgBase() { FNumber = "100" },
                        FUseOrgId = new OrgBase() { FNumber = "100" },
                        FNumber = materialNumber,
                        FName = materialName
                    })
                {
                    IsAutoSubmitAndAudit = false
                }, InvokeMode.Synchronous);
                Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
            }
            else
            {
                msg.AppendLine("User authentication information is wrong, please check again!");
                Assert.Fail(msg.ToString());
            }
        }
        #endregion

        [TestMethod]
        public void Operator_Sale()
        {
            K3CloudApi client = new K3CloudApi();
            string materialNumber = "No0827";
            List<FSaleOrderEntryItem> aryOrderEntry = new List<FSaleOrderEntryItem>();
            // The loop runs once, so the order carries a single entry: quantity 10 of material
            // "No0827" in unit "Pcs", with a base-unit quantity of 2.
            for (int i = 0; i < 1; i++)
            {
                aryOrderEntry.Add(new FSaleOrderEntryItem()
                {
                    FMaterialId = new Org() { FNumber = materialNumber },
                    FUnitID = new Org() { FNumber = "Pcs" },
                    FQty = 10,
                    FBaseUnitQty = 2
                });
            }
            // FSalerId reuses "No0827", the staff number Operator_Init registers as an "XSY"
            // operator. No IsAutoSubmitAndAudit value is set on this SaveParam.
            var result = client.Save("SAL_SaleOrder", new SaveParam<Sale>(new Sale
                {
                    FBillTypeID = new Org() { FNumber = "XSDD01_SYS" },
                    FBusinessType = "NORMAL",
                    FCustId = new Org() { FNumber = "CUST0005" },
                    FSettleCurrId = new Org() { FNumber = "PRE001" },
                    FSalerId = new Org() { FNumber = materialNumber },
                    FSaleOrderEntry = aryOrderEntry
                }));

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }

        [TestMethod]
        public void Operator_Sale_Push()
        {
            K3CloudApi client = new K3CloudApi();
            string materialNumber = "XSDD000046";
            // Pushes the existing sales order "XSDD000046" through rule "SaleOrder-OutStocK" with
            // an empty target bill type id. The order must already exist on the server for the
            // push to succeed.
            var result = client.Push("SAL_SaleOrder", new PushParam()
            {
                RuleId = "SaleOrder-OutStocK",
                TargetBillTypeId = "",
                Numbers = new string[] { materialNumber }
            });

            Assert.IsTrue(result.Result.ResponseStatus.IsSuccess);
        }
    }
}
