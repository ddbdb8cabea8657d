/*
 * Application exception that carries a numeric fault code alongside its message, with named
 * constants for the codes in use. The two-argument constructor passes a null inner exception to
 * the three-argument one, which stores the code. Binary serialization keeps the code:
 * GetObjectData writes it under the key "Code" and the protected constructor reads it back under
 * that same key. Both sides must keep the key in step.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Bravaza.Model.Exceptions
{
    [Serializable]
    public class FaultException : ApplicationException
    {
        public const int NotFoundException = 1001;

        public const int InvalidEmail = 2001; // Invalid email
        public const int UserExceptionFileNotFound = 2005; // Specified file not found
        public const int EmailNotSet = 2007;
        /// <summary>
        /// This constant and the two Http ones below use three-digit values, unlike the four-digit
        /// ranges of the others.
        /// </summary>
        public const int UserExceptionPreconditionFailed = 412;
        public const int UserExceptionInvalidMinValue = 2012;
        public const int UserExceptionInvalidMaxValue = 2013;

        public const int UserAlreadyExists = 2019;
        public const int WrongDescriptorVersion = 2020;
        public const int ContactAlreadyExists = 2021;
        public const int ActiveRequestAlreadyExists = 2023;
        public const int RequestAlreadyAnswered = 2026;
        public const int StoreAlreadyExists = 2030;
        public const int InvitationAlreadySent = 2035;
        public const int StorageQuotaReached = 2036;
        public const int TrafficQuotaReached = 2037;

        public const int SecurityException = 3000; //Security exception
        public const int SecurityExceptionNotLoggedIn = 3001; //NotLoggedIn
        public const int EmailAlreadyRegistered = 3004; // Email already registered
        public const int KeyNotFoundException = 3006; // Key not found in cloud
        public const int SecurityExceptionUnauthorizedOperation = 3009;
        public const int UserExpired = 3011;
        public const int EmailPending = 3014;
        public const int PasswordLoginNotAvailable = 3017;
        public const int AlreadyRequested = 3019;

        public const int HttpStorageQuotaReached = 490;
        public const int HttpTrafficQuotaReached = 491;

        public FaultException(int aCode, string aMessage)
            : this(aCode, aMessage, null)
        {
        }

        /// <summary>
        /// Starts at -1, but every constructor overwrites it, either with the supplied code or with
        /// the serialized one.
        /// </summary>
        private int _code = -1;

        public FaultException(int aCode, string aMessage, Exception aInnerException)
            : base(aMessage, aInnerException)
        {
            _code = aCode;
        }


        /// <summary>
        /// GetInt32 throws if the serialized data has no "Code" entry, so data written without
        /// GetObjectData below cannot be read back.
        /// </summary>
        protected FaultException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _code = info.GetInt32("Code");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written after the base data under the name the deserialization constructor reads.
            info.AddValue("Code", _code);
        }

        /// <summary>
        /// Settable after construction; whatever value is current is what GetObjectData serializes.
        /// </summary>
        public int Code
        {
            get { return _code; }
            set { _code = value; }
        }
    }
}
