using System;
using System.Threading.Tasks;

namespace Fiber.Service
{
    /// <summary>
    /// Runs one exchange with the panel off the UI thread and says how it went: success with no
    /// message, or failure with the panel's error text or the reason that no answer came.
    /// </summary>
    public class FastStart
    {
        private readonly Configuration Conf = Configuration.Instance();

        public Task<(bool, string)> ActAndParse(Func<bool> act)
        {
            return Task.Run(() =>
            {
                ControlProtoHead before = Conf.Header;
                bool ok = act();
                bool answered = !ReferenceEquals(before, Conf.Header);
                if (answered && Conf.Header.group_typepack >> 4 == (int)CGroupTypePack.resp_err_grt)
                    return (false, new StateError().PinSpecificAndCommon(Conf.RespErrorCode));
                if (ok) return (true, "");
                return (false, Tract.Instance().CheckConnect() ? "Прибор не ответил" : Tract.Instance().NoConnMessage);
            });
        }
    }
}
