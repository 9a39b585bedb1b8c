/*
 * Holds one per-variable failure from a configuration transfer: the browse path of the variable
 * and the Status it ended with. It carries no SystemId and does not implement IResult;
 * TransferConfigResult gathers these in its parameter error list.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class TransferConfigParameterErrorResult
    {
        private Status status;
        private string variableBrowsePath;

        public TransferConfigParameterErrorResult()
        {
        }

        /// <summary>
        /// The path and status are stored as given, with no check for null or empty values.
        /// </summary>
        public TransferConfigParameterErrorResult(string variableBrowsePath, Status status)
        {
            this.VariableBrowsePath = variableBrowsePath;
            this.Status = status;
        }

        public Status Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// The path of the variable that was in error.
        /// </summary>
        public string VariableBrowsePath
        {
            get
            {
                return this.variableBrowsePath;
            }

            set
            {
                this.variableBrowsePath = value;
            }
        }
    }
}
