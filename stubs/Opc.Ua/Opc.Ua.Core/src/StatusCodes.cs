// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): status codes, StatusCode, ServiceResult and ServiceResultException.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Opc.Ua
{
    /// <summary>The status codes used by this program. A code with the top bit set is bad.</summary>
    public static class StatusCodes
    {
        public const uint Good = 0x00000000;
        public const uint Bad = 0x80000000;
        public const uint BadUnexpectedError = 0x80010000;
        /// <summary>
        /// From here down to BadNotWritable, most values differ from the numbers the OPC UA
        /// specification and the SDK assign to these names; for example, the SDK's BadNodeIdUnknown
        /// is 0x80340000, not 0x80140000. A raw code from a real server may therefore get another
        /// name, or only its hex value, in this stub.
        /// </summary>
        public const uint BadConfigurationError = 0x80020000;
        public const uint BadSecurityChecksFailed = 0x80030000;
        public const uint BadCertificateInvalid = 0x80040000;
        public const uint BadCertificateUntrusted = 0x80050000;
        public const uint BadCertificateRevoked = 0x80060000;
        public const uint BadCertificateTimeInvalid = 0x80070000;
        public const uint BadCertificateIssuerTimeInvalid = 0x80080000;
        public const uint BadCertificateHostNameInvalid = 0x80090000;
        public const uint BadCertificateIssuerRevocationUnknown = 0x800A0000;
        public const uint BadCertificateRevocationUnknown = 0x800B0000;
        public const uint BadCertificateChainIncomplete = 0x800C0000;
        public const uint BadCertificateUseNotAllowed = 0x800D0000;
        public const uint BadCertificateIssuerUseNotAllowed = 0x800E0000;
        public const uint BadCertificatePolicyCheckFailed = 0x800F0000;
        public const uint BadIdentityTokenInvalid = 0x80100000;
        public const uint BadIdentityTokenRejected = 0x80110000;
        public const uint BadUserAccessDenied = 0x80120000;
        public const uint BadNodeIdInvalid = 0x80130000;
        public const uint BadNodeIdUnknown = 0x80140000;
        public const uint BadIndexRangeInvalid = 0x80150000;
        public const uint BadMethodInvalid = 0x80160000;
        public const uint BadInvalidArgument = 0x80170000;
        public const uint BadOutOfRange = 0x80180000;
        public const uint BadWriteNotSupported = 0x80190000;
        public const uint BadAttributeIdInvalid = 0x801A0000;
        public const uint BadNotImplemented = 0x801B0000;
        public const uint BadSessionIdInvalid = 0x801C0000;
        public const uint BadSessionNotActivated = 0x801D0000;
        public const uint BadSubscriptionIdInvalid = 0x801E0000;
        public const uint BadServiceUnsupported = 0x801F0000;
        public const uint BadCommunicationError = 0x80200000;
        public const uint BadNotWritable = 0x80210000;
        public const uint BadContinuationPointInvalid = 0x804A0000;
        public const uint BadInvalidState = 0x80AF0000;

        private static Dictionary<uint, string> s_names;

        /// <summary>Returns the symbolic name of a code, or its hex value.</summary>
        public static string GetBrowseName(uint code)
        {
            if (s_names == null)
            {
                var names = new Dictionary<uint, string>();
                foreach (FieldInfo field in typeof(StatusCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.IsLiteral && !names.ContainsKey((uint)field.GetValue(null)))
                    {
                        names[(uint)field.GetValue(null)] = field.Name;
                    }
                }
                s_names = names;
            }
            string name;
            return s_names.TryGetValue(code, out name) ? name : string.Format("0x{0:X8}", code);
        }
    }

    /// <summary>A status code.</summary>
    public struct StatusCode : IEquatable<StatusCode>
    {
        public StatusCode(uint code) { Code = code; }

        public uint Code { get; set; }

        public static bool IsGood(StatusCode code) { return (code.Code & 0xC0000000) == 0; }
        public static bool IsBad(StatusCode code) { return (code.Code & 0x80000000) != 0; }

        public static implicit operator StatusCode(uint code) { return new StatusCode(code); }
        public static explicit operator uint(StatusCode code) { return code.Code; }
        public static bool operator ==(StatusCode a, StatusCode b) { return a.Code == b.Code; }
        public static bool operator !=(StatusCode a, StatusCode b) { return a.Code != b.Code; }
        public static bool operator ==(StatusCode a, uint b) { return a.Code == b; }
        public static bool operator !=(StatusCode a, uint b) { return a.Code != b; }

        public bool Equals(StatusCode other) { return Code == other.Code; }
        public override bool Equals(object obj) { return obj is StatusCode && ((StatusCode)obj).Code == Code; }
        public override int GetHashCode() { return Code.GetHashCode(); }
        public override string ToString() { return StatusCodes.GetBrowseName(Code); }
    }

    /// <summary>The result of a service or an operation: a code with optional text.</summary>
    public class ServiceResult
    {
        public ServiceResult(uint code) : this(new StatusCode(code)) { }

        public ServiceResult(StatusCode code) { StatusCode = code; }

        public ServiceResult(Exception exception) : this(exception, StatusCodes.BadUnexpectedError) { }

        public ServiceResult(Exception exception, uint defaultCode)
        {
            ServiceResultException sre = exception as ServiceResultException;
            // From a ServiceResultException this stub copies only the status code and uses the
            // exception message as text, whereas the SDK also carries over that result's symbolic
            // id, namespace URI, localized text and inner result.
            StatusCode = sre != null ? sre.StatusCode : defaultCode;
            LocalizedText = exception != null ? new LocalizedText(exception.Message) : null;
            InnerException = exception;
        }

        public ServiceResult(StatusCode code, string symbolicId, string namespaceUri, LocalizedText localizedText)
        {
            StatusCode = code;
            SymbolicId = symbolicId;
            NamespaceUri = namespaceUri;
            LocalizedText = localizedText;
        }

        public StatusCode StatusCode { get; private set; }
        public string SymbolicId { get; private set; }
        public string NamespaceUri { get; private set; }
        public LocalizedText LocalizedText { get; private set; }
        public Exception InnerException { get; private set; }

        /// <summary>The result this one was caused by; the stand-in's results have none.</summary>
        public ServiceResult InnerResult { get; private set; }

        /// <summary>The result of one operation of a service response (the diagnostics are not kept).</summary>
        public ServiceResult(StatusCode code, int diagnosticsIndex, DiagnosticInfoCollection diagnosticInfos, StringCollection stringTable) : this(code) { }

        public static ServiceResult Good { get { return new ServiceResult(StatusCodes.Good); } }

        public static bool IsBad(ServiceResult result) { return result != null && StatusCode.IsBad(result.StatusCode); }

        public static bool IsGood(ServiceResult result) { return result == null || StatusCode.IsGood(result.StatusCode); }

        /// <summary>Creates a result from an exception; a ServiceResultException keeps its own code.</summary>
        public static ServiceResult Create(Exception e, TranslationInfo translation, uint defaultCode)
        {
            ServiceResultException sre = e as ServiceResultException;
            if (sre != null)
            {
                return new ServiceResult(sre.StatusCode, translation != null ? translation.Key : null, null, new LocalizedText(sre.Message));
            }
            string text = translation != null && translation.Text != null ? translation.Text : (e != null ? e.Message : null);
            return new ServiceResult(defaultCode, translation != null ? translation.Key : null, null, new LocalizedText(text));
        }

        public static implicit operator ServiceResult(uint code) { return new ServiceResult(code); }
        public static implicit operator ServiceResult(StatusCode code) { return new ServiceResult(code); }

        public override string ToString()
        {
            return LocalizedText != null && !string.IsNullOrEmpty(LocalizedText.Text) ? StatusCode + " " + LocalizedText.Text : StatusCode.ToString();
        }
    }

    /// <summary>An exception carrying a status code.</summary>
    public class ServiceResultException : Exception
    {
        public ServiceResultException(ServiceResult result)
            : base(result != null ? result.ToString() : StatusCodes.GetBrowseName(StatusCodes.Bad), result != null ? result.InnerException : null)
        {
            Result = result ?? new ServiceResult(StatusCodes.Bad);
        }

        public ServiceResultException(uint code, string message) : base(message)
        {
            Result = new ServiceResult(code, null, null, new LocalizedText(message));
        }

        public ServiceResultException(Exception exception, uint defaultCode)
            : base(exception != null ? exception.Message : StatusCodes.GetBrowseName(defaultCode), exception)
        {
            Result = new ServiceResult(defaultCode, null, null, new LocalizedText(Message));
        }

        public ServiceResult Result { get; private set; }

        public uint StatusCode { get { return Result.StatusCode.Code; } }

        public static ServiceResultException Create(uint code, string format, params object[] args)
        {
            return new ServiceResultException(code, args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }

    /// <summary>A text key with its invariant text and arguments.</summary>
    public class TranslationInfo
    {
        public TranslationInfo() { }

        public TranslationInfo(string key, string locale, string format, params object[] args)
        {
            Key = key;
            Locale = locale;
            Text = args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        public string Key { get; set; }
        public string Locale { get; set; }
        public string Text { get; set; }
    }

    /// <summary>A text with a locale.</summary>
    public class LocalizedText
    {
        public LocalizedText(string text) { Text = text; }

        public LocalizedText(TranslationInfo translationInfo)
        {
            if (translationInfo != null)
            {
                Locale = translationInfo.Locale;
                Text = translationInfo.Text;
            }
        }

        public string Locale { get; set; }
        public string Text { get; set; }

        public static implicit operator LocalizedText(string text) { return new LocalizedText(text); }

        public static bool operator ==(LocalizedText a, LocalizedText b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : !ReferenceEquals(b, null) && a.Text == b.Text && a.Locale == b.Locale;
        }

        public static bool operator !=(LocalizedText a, LocalizedText b) { return !(a == b); }

        public override bool Equals(object obj) { return this == obj as LocalizedText; }

        public override int GetHashCode() { return (Text ?? string.Empty).GetHashCode(); }

        public override string ToString() { return Text; }
    }
}
