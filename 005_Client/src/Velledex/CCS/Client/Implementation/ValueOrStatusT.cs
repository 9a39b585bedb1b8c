/*
 * Reads one XML element that carries either an AttributeStatus child or a single text value, and
 * converts it on request. GetValue and GetEnumValue both return object: an AttributeStatusT when
 * one was read, the converted value on success, or a Status error that says why the text could not
 * be used, so callers must test the returned type.
 */
namespace Velledex.CCS.Client.Implementation {
    using System;
    using Velledex.CCS.Client.Interfaces.Data;
    using Velledex.CCS.Common.Status;
    using System.Xml.Serialization;

    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ValueOrStatusT : ParameterItem {
        
        private AttributeStatusT attributeStatusField;
        
        /// <summary>
        /// XmlText on an array collects the element's text nodes; the getters convert only when
        /// there is exactly one.
        /// </summary>
        private string[] textField;
        
        public AttributeStatusT AttributeStatus {
            get {

                return this.attributeStatusField;
            }
            set {

                this.attributeStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text {
            get {

                return this.textField;
            }
            set {

                this.textField = value;
            }
        }
        
        /// <summary>
        /// The type checks run in the order string, uint, bool, int; any other T yields the element
        /// value error even when text is present.
        /// </summary>
        public object GetValue<T>() {
            // A status always wins: the text is not looked at when AttributeStatus is set.
            if ((AttributeStatus != null)) {
                return AttributeStatus;
            }
            if (Text != null) {
                if (Text.Length == 1) {
                    if ((typeof(T) == typeof(string))) {
                        return Text[0];
                    }
                    else {
                        if ((typeof(T) == typeof(uint))) {
                            try {
                                // Convert rejects text outside the type's range or format; "42"
                                // gives 42, while "-1" overflows and becomes the unsigned integer
                                // error.
                                return System.Convert.ToUInt32(Text[0]);
                            }
                            catch (Exception ) {
                                return new Status(ClientStatus.InvalidUidXmlUnsignedIntegerInformation, StatusType.Error, false);
                            }
                        }
                        else {
                            if ((typeof(T) == typeof(bool))) {
                                try {
                                    // Only "True" or "False" in any letter case are accepted; "1"
                                    // throws and becomes the boolean error.
                                    return System.Convert.ToBoolean(Text[0]);
                                }
                                catch (Exception ) {
                                    return new Status(ClientStatus.InvalidUidXmlBooleanInformation, StatusType.Error, false);
                                }
                            }
                            else {
                                if ((typeof(T) == typeof(int))) {
                                    try {
                                        return System.Convert.ToInt32(Text[0]);
                                    }
                                    catch (Exception ) {
                                        return new Status(ClientStatus.InvalidUidXmlIntegerInformation, StatusType.Error, false);
                                    }
                                }
                                else {
                                    return new Status(ClientStatus.InvalidUidXmlElementValueInformation, StatusType.Error, false);
                                }
                            }
                        }
                    }
                }
                else {
                    // Zero or several text nodes cannot be turned into one value.
                    return new Status(ClientStatus.InvalidUidXmlElementValueInformation, StatusType.Error, false);
                }
            }
            else {
                // An element with no text reads as an empty string, but it is an error for the
                // numeric and boolean types.
                if ((typeof(T) == typeof(string))) {
                    return string.Empty;
                }
                else {
                    return new Status(ClientStatus.InvalidUidXmlElementValueInformation, StatusType.Error, false);
                }
            }
        }
        
        /// <summary>
        /// Unlike GetValue, missing text is an error here, not an empty default.
        /// </summary>
        public object GetEnumValue<T>() where T : struct {
            if ((AttributeStatus != null)) {
                return AttributeStatus;
            }
            if (Text != null) {
                if (Text.Length == 1) {
                    try {
                        // Parsing is case sensitive, so "red" does not match a member named Red;
                        // Enum.Parse also accepts a comma-separated list or a numeric string.
                        return System.Enum.Parse(typeof(T), Text[0], false);
                    }
                    catch (Exception ) {
                        return new Status(ClientStatus.InvalidUidXmlEnumeratedInformation, StatusType.Error, false);
                    }
                }
                else {
                    return new Status(ClientStatus.InvalidUidXmlElementValueInformation, StatusType.Error, false);
                }
            }
            else {
                return new Status(ClientStatus.InvalidUidXmlElementValueInformation, StatusType.Error, false);
            }
        }
    }
}
