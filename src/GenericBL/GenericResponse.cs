using System.Collections.Generic;
using System.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The result of every business call: status, messages and the data that came back
    /// </summary>
    public class GenericResponse
    {
        #region "Properties"
        public bool ResponseStatus { get; set; }
        public List<string> Messages { get; set; }
        public DataSet ResponseDataset { get; set; }
        public string ResponseString { get; set; }
        public object ResponseObject { get; set; }
        public int ResponseCode { get; set; }
        #endregion

        public GenericResponse()
        {
            Messages = new List<string>();
            ResponseStatus = true;
        }

        /// <summary>
        /// Adds the messages of another response to this one
        /// </summary>
        public void AddMessages(List<string> lstMessages)
        {
            if (lstMessages != null)
                Messages.AddRange(lstMessages);
        }
    }
}
