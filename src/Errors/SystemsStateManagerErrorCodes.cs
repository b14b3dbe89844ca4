/*
 * Registers the error codes that the SystemsStateManager module raises with the message-bus
 * ErrorCode registry. Each entry pairs a name, a message format string with positional
 * placeholders, an HTTP status code and a module key. The keys run consecutively from -253900 to
 * -253908. Registration happens in static field initializers, which run in textual order when the
 * type is initialized.
 */
using System.Net;
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    public static class SystemsStateManagerErrorCodes
    {
        /// <summary>
        /// The registered name comes from nameof, so renaming this field renames the error code;
        /// the other entries use literal names that differ from their field names.
        /// </summary>
        public static readonly ErrorCode InvalidConfiguration = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: nameof(InvalidConfiguration),
            formatString: "The provided configuration is invalid. Please check SystemsStateManager.json in the Config directory.",
            statusCode: HttpStatusCode.InternalServerError,
            moduleErrorKey: -253900);

        /// <summary>
        /// Takes two arguments in order, id then version: ("abc", "2") formats as "The state 'abc'
        /// with the '2' version cannot be found." It returns 409 Conflict, not 404.
        /// </summary>
        public static readonly ErrorCode SystemStateManagerStateNotFoundConflict = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "StateNotFound",
            formatString: "The state '{0}' with the '{1}' version cannot be found.",
            statusCode: HttpStatusCode.Conflict,
            moduleErrorKey: -253901);

        /// <summary>
        /// A missing system is reported as 400 Bad Request, unlike a missing state.
        /// </summary>
        public static readonly ErrorCode SystemStateManagerSystemNotFound = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "SystemNotFound",
            formatString: "The system '{0}' cannot be found.",
            statusCode: HttpStatusCode.BadRequest,
            moduleErrorKey: -253902);

        /// <summary>
        /// {0} is the clashing filename.
        /// </summary>
        public static readonly ErrorCode SystemStateManagerStateFileNameAlreadyExists = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "StateFileNameAlreadyExists",
            formatString: "A state with the filename '{0}' already exists. Provide a different name.",
            statusCode: HttpStatusCode.Conflict,
            moduleErrorKey: -253903);

        /// <summary>
        /// Argument order matters: the distribution comes first and the architecture second.
        /// </summary>
        public static readonly ErrorCode SystemStateManagerInvalidDistributionArchitectureCombination = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "InvalidDistributionAndArchitecture",
            formatString: "The requested distribution '{0}' and architecture '{1}' combination is invalid.",
            statusCode: HttpStatusCode.BadRequest,
            moduleErrorKey: -253904);

        /// <summary>
        /// A failed delete is reported as 404 Not Found, and {0} is the state id.
        /// </summary>
        public static readonly ErrorCode SystemStateManagerStateDeleteFailed = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "StateDeleteFailed",
            formatString: "Failed to delete state with id '{0}'.",
            statusCode: HttpStatusCode.NotFound,
            moduleErrorKey: -253905);

        /// <summary>
        /// This message has no placeholders, so format arguments add nothing to it.
        /// </summary>
        public static readonly ErrorCode SystemStateManagerInvalidStateFile = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "InvalidStateFile",
            formatString: "The provided state file is invalid.",
            statusCode: HttpStatusCode.BadRequest,
            moduleErrorKey: -253906);

        public static readonly ErrorCode SystemStateManagerInvalidArgument = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "InvalidArgument",
            formatString: "An invalid argument was supplied to the operation.",
            statusCode: HttpStatusCode.BadRequest,
            moduleErrorKey: -253907);

        /// <summary>
        /// Returns 404 without naming the state, whereas -253901 names the state and version and
        /// returns 409.
        /// </summary>
        public static readonly ErrorCode SystemStateManagerStateRouteNotFound = ErrorCode.Register(
            moduleName: "SystemsStateManager",
            errorCodeName: "StateRouteNotFound",
            formatString: "The state cannot be found.",
            statusCode: HttpStatusCode.NotFound,
            moduleErrorKey: -253908);
    }
}
