/*
 * Plain data classes for records of the server's forms. Requests send them as models, and the
 * client maps answers and query rows onto them. A link to another record is a small object that
 * carries only its number. Most values are strings, dates included, but ResponseStatus, the sale
 * entries and ClientInfo hold bool, decimal, long and DateTime values that need convertible data.
 */
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.WebApi.DataEntities
{
    // Records of the server's forms; each property name is the server's field key.

    public class ResponseStatus
    {
        /// <summary>
        /// Callers read this after each call. The client's serializer skips nulls, so an answer
        /// with a null or missing IsSuccess leaves it false.
        /// </summary>
        public bool IsSuccess { get; set; }

        public string FDocumentStatus { get; set; }
    }

    /// <summary>
    /// A reference to another record by its number.
    /// </summary>
    public class OrgBase
    {
        public string FNumber { get; set; }
    }

    /// <summary>
    /// Org has the same single-FNumber shape as OrgBase. The sale classes use it for their bill
    /// type, customer, currency, saler, material and unit links.
    /// </summary>
    public class Org
    {
        public string FNumber { get; set; }
    }

    public class Customer
    {
        public OrgBase FCreateOrgId { get; set; }

        public string FName { get; set; }
    }

    public class Empinfo
    {
        public OrgBase FCreateOrgId { get; set; }

        public string FName { get; set; }

        public string FStaffNumber { get; set; }
    }

    public class Department
    {
        public OrgBase FCreateOrgId { get; set; }

        public string FName { get; set; }
    }

    public class HrOrgHrpost
    {
        public OrgBase FCreateOrgId { get; set; }

        public string FName { get; set; }

        public OrgBase FDept { get; set; }

        /// <summary>
        /// The effective and lapse dates are plain text, so they go to the server exactly as the
        /// caller writes them.
        /// </summary>
        public string FEffectDate { get; set; }

        public string FLapseDate { get; set; }
    }

    public class NewStaff
    {
        public OrgBase FCreateOrgId { get; set; }

        public string FNumber { get; set; }

        public OrgBase FPerson { get; set; }

        public string FStaffNumber { get; set; }

        public OrgBase FEmpInfoId { get; set; }

        public OrgBase FDept { get; set; }

        public OrgBase FPosition { get; set; }

        public string FStartDate { get; set; }
    }

    public class OperatorData
    {
        public string FOperatorType { get; set; }

        public List<FEntityItem> FEntity { get; set; }
    }

    public class FEntityItem
    {
        public string FOperatorType_ETY { get; set; }

        public OrgBase FBizOrgId { get; set; }

        public OrgBase FStaffId { get; set; }
    }

    public class Material
    {
        public OrgBase FCreateOrgId { get; set; }

        public OrgBase FUseOrgId { get; set; }

        /// <summary>
        /// FNumber may be left null on save. The serializer then leaves it out, and the save
        /// answer's Data carries the number the server gave, as the example reads it.
        /// </summary>
        public string FNumber { get; set; }

        public string FName { get; set; }
    }

    public class Sale
    {
        public Org FBillTypeID { get; set; }

        public string FBusinessType { get; set; }

        public Org FCustId { get; set; }

        public Org FSettleCurrId { get; set; }

        public Org FSalerId { get; set; }

        public List<FSaleOrderEntryItem> FSaleOrderEntry { get; set; }
    }

    public class FSaleOrderEntryItem
    {
        public Org FMaterialId { get; set; }

        public Org FUnitID { get; set; }

        /// <summary>
        /// decimal keeps quantities exact, with no binary rounding.
        /// </summary>
        public decimal FQty { get; set; }

        public decimal FBaseUnitQty { get; set; }
    }

    public class ClientInfo
    {
        public string FNumber { get; set; }

        public long FCUSTID { get; set; }

        public string FTEL { get; set; }

        public string FTAXREGISTERCODE { get; set; }

        public string FADDRESS { get; set; }

        /// <summary>
        /// When a query row is mapped onto this class, the date text is converted to DateTime. A
        /// null value leaves DateTime.MinValue, because the serializer skips nulls.
        /// </summary>
        public DateTime FMODIFYDATE { get; set; }

        public DateTime FCREATEDATE { get; set; }
    }

    public class OperateLog
    {
        public string FDescription { get; set; }
    }
}
