using System.Collections.Generic;
using Kingdee.BOS.WebApi.DataEntities;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS.WebApi.Client.DataEntify
{
    /// <summary>
    /// One record to save; IsAutoSubmitAndAudit submits and audits it at once.
    /// </summary>
    public class SaveParam<T>
    {
        public SaveParam(T model)
        {
            Model = model;
        }

        public T Model { get; }

        public bool IsAutoSubmitAndAudit { get; set; }
    }

    /// <summary>
    /// Many records saved in one call.
    /// </summary>
    public class BatchSave<T>
    {
        public BatchSave(List<T> models)
        {
            Model = models;
        }

        public List<T> Model { get; }
    }

    /// <summary>
    /// One record saved as a draft.
    /// </summary>
    public class DraftParam<T>
    {
        public DraftParam(T model)
        {
            Model = model;
        }

        public T Model { get; }
    }

    /// <summary>
    /// Records picked by number, within the create organisation's number when it is given.
    /// </summary>
    public class OperateParam
    {
        public string[] Numbers { get; set; }

        public string CreateOrgId { get; set; }
    }

    public class OperateView
    {
        public string Number { get; set; }

        public string CreateOrgId { get; set; }
    }

    /// <summary>
    /// FieldKeys are comma-separated; FilterString reads "Field op value" and OrderString
    /// "Field ASC|DESC".
    /// </summary>
    public class QueryParam
    {
        public string FormId { get; set; }

        public string FieldKeys { get; set; }

        public string FilterString { get; set; }

        public string OrderString { get; set; }

        public int StartRow { get; set; }

        public int Limit { get; set; }
    }

    /// <summary>
    /// Record ids and target organisation ids, each a comma-separated list.
    /// </summary>
    public class AllocateParam
    {
        public string PkIds { get; set; }

        public string TOrgIds { get; set; }
    }

    public class PushParam
    {
        public string RuleId { get; set; }

        public string TargetBillTypeId { get; set; }

        public string[] Numbers { get; set; }
    }

    public class OperatorResult
    {
        public ResultInfo Result { get; set; }
    }

    /// <summary>
    /// The server's answer: its status and, for a view, the record it found, or for a save or a
    /// push, the records it made.
    /// </summary>
    public class ResultInfo
    {
        public ResponseStatus ResponseStatus { get; set; }

        public JToken Data { get; set; }
    }
}
