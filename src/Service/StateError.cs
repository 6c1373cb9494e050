/*
 * Turns a panel error reply into text and a notification kind. The error code gives the common
 * text through its Description. For the codes that SpecificsOf maps, error_specifics is read as a
 * value of that code's own enum and described as well. PinSpecificOrCommon returns one of the two
 * texts, PinSpecificAndCommon joins both, and GetErrMsgType grades the reply using the same
 * mapping.
 */
using System;
using Fiber.ViewModel;

namespace Fiber.Service
{
    /// <summary>
    /// Texts of an error reply: the common meaning of its code (ControlProtoError) and, for the
    /// codes that carry a specific status, the meaning of error_specifics.
    /// </summary>
    public class StateError
    {
        private static Type SpecificsOf(ControlProtoError error)
        {
            switch (error)
            {
                case ControlProtoError.c_err_specif_access: return typeof(ErrorAccessSpecifics);
                case ControlProtoError.c_err_specif_update: return typeof(ErrorUpdateSpecifics);
                case ControlProtoError.c_err_specif_test: return typeof(ErrorTestSpecifics);
                case ControlProtoError.c_err_specif_control_part: return typeof(ErrorControlPartSpecifics);
                case ControlProtoError.c_err_specif_calibr_loop: return typeof(ErrorCalibrLoopSpecifics);
                case ControlProtoError.c_err_specif_exp_modul: return typeof(ErrorExpModulSpecifics);
                case ControlProtoError.c_err_specif_techno: return typeof(ErrorTechnoSpecifics);
                case ControlProtoError.c_err_specif_wifi: return typeof(WifiSpecifics);
                case ControlProtoError.c_err_specif_astra_m: return typeof(AstraMSpecif);
                case ControlProtoError.c_err_specif_talralia: return typeof(TalraliaSpecif);
                default: return null;
            }
        }

        private static string Common(RespErrorPack pack)
        {
            return ((ControlProtoError)pack.error).Description();
        }

        private static string Specific(RespErrorPack pack)
        {
            Type type = SpecificsOf((ControlProtoError)pack.error);
            // Enum.ToObject accepts a number that has no named member, and Description then falls
            // back to ToString; for example, specifics 99 with no member gives "99".
            return type == null ? null : ((Enum)Enum.ToObject(type, pack.error_specifics)).Description();
        }

        public string PinSpecificOrCommon(RespErrorPack pack)
        {
            return Specific(pack) ?? Common(pack);
        }

        public string PinSpecificAndCommon(RespErrorPack pack)
        {
            string specific = Specific(pack);
            // With a specific text the result reads "common: specific"; without one it is the
            // common text alone.
            return specific == null ? Common(pack) : Common(pack) + ": " + specific;
        }

        public NotifierType GetErrMsgType(RespErrorPack pack)
        {
            switch ((ControlProtoError)pack.error)
            {
                case ControlProtoError.c_wait:
                case ControlProtoError.c_no_error:
                    return NotifierType.Success;
                case ControlProtoError.c_wait_comm:
                    return NotifierType.Information;
                default:
                    // Codes that carry specifics are graded as warnings and all other codes as
                    // errors; c_wait is graded as success, like c_no_error.
                    return SpecificsOf((ControlProtoError)pack.error) != null ? NotifierType.Warning : NotifierType.Error;
            }
        }
    }
}
