/*
 * Carries validation failures as field-name and message pairs. ValidationExceptionInfo is one
 * immutable pair. ValidationException gathers pairs through AddValidationExceptionInfo and builds
 * its Message from them in the order they were added.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace Autodesk.ProcessPower.ReportCreator {
    /// <summary>
    /// One field that failed validation and why.
    /// </summary>
    public class ValidationExceptionInfo {
        public ValidationExceptionInfo(string fieldName, string message) {
            FieldName = fieldName;
            Message = message;
        }

        public string FieldName { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>
    /// Collects every field that failed validation, so all are reported together.
    /// </summary>
    [Serializable]
    public class ValidationException : ReportCreatorException {
        /// <summary>
        /// Created with the exception, so the list is never null, though it may be empty.
        /// </summary>
        private readonly Collection<ValidationExceptionInfo> m_infos = new Collection<ValidationExceptionInfo>();

        public ValidationException() {
        }

        /// <summary>
        /// Returns the live list, so items added through it also show up in Message.
        /// </summary>
        public Collection<ValidationExceptionInfo> ValidationExceptionInfos {
            get { return m_infos; }
        }

        public void AddValidationExceptionInfo(ValidationExceptionInfo info) {
            m_infos.Add(info);
        }

        /// <summary>
        /// Rebuilt on every read and does not use the base message, so with no infos it is empty.
        /// Example: (Name, required) and (Size, too big) give "Name: required" and "Size: too big",
        /// each on its own line and each ending in a newline.
        /// </summary>
        public override string Message {
            get {
                StringBuilder sb = new StringBuilder();
                foreach (ValidationExceptionInfo info in m_infos) {
                    sb.AppendLine(info.FieldName + ": " + info.Message);
                }
                return sb.ToString();
            }
        }
    }
}
