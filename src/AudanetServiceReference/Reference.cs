/*
 * Client proxy for the Audanet B2B TaskService (SOAP 1.1, document/literal), in the form svcutil
 * writes it. The endpoint comes from the TaskServicePort client entry in App.config.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace SelviRex.AudanetServiceReference
{
    [XmlType(Namespace = "urn:audanet:b2b:TaskService")]
    public partial class B2BParameter
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    [XmlType(Namespace = "urn:audanet:b2b:TaskService")]
    public partial class B2BRequest
    {
        [XmlElement("parameter")]
        public B2BParameter[] parameter { get; set; }
    }

    [XmlType(Namespace = "urn:audanet:b2b:TaskService")]
    public partial class B2BResponse
    {
        /// <summary>
        /// xs:anyType: the returned document comes back as XmlNode[].
        /// </summary>
        public object payload { get; set; }
    }

    [ServiceContract(Namespace = "urn:audanet:b2b:TaskService")]
    public interface TaskServicePort
    {
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "return")]
        B2BResponse getTask(B2BRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "return")]
        B2BResponse findTasks(B2BRequest request);
    }

    public partial class TaskServicePortClient : ClientBase<TaskServicePort>, TaskServicePort
    {
        public TaskServicePortClient()
        {
        }

        public B2BResponse getTask(B2BRequest request)
        {
            return base.Channel.getTask(request);
        }

        public B2BResponse findTasks(B2BRequest request)
        {
            return base.Channel.findTasks(request);
        }
    }
}
