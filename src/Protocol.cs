/*
 * Builds, sends and checks command packets for a connected device, then turns the device's replies
 * into a status message and a true or false result for the UI. Each public command method takes
 * the static busy mutex through CheckConnReady, queues one or more framed packets with AddComm,
 * runs Communicate and then releases the mutex itself. Communicate passes the queue to
 * SendCommands, which writes each packet through the Tract link and waits in
 * WaitAndParseCirtainResponse for a reply. ExchangeCompleted then maps the outcome to status text,
 * retries, dialogs and a result. The queue, the progress counters, the retry count and the
 * break-queue flag are instance state shared by these steps, and ExchangeCompleted resets them
 * when an exchange ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;

namespace Fiber
{
    /// <summary>
    /// The device link, the configuration and the busy mutex are shared singletons or static, so
    /// exchanges from two Protocol objects are still serialized.
    /// </summary>
    public class Protocol
    {
        /// <summary>
        /// Shared configuration. Command headers take obj_id and dev_id from Conf.Header, and write
        /// commands serialize its blocks into byte arrays at queue time, so later edits to Conf do
        /// not change packets that are already queued.
        /// </summary>
        public readonly Configuration Conf = Configuration.Instance();
        /// <summary>
        /// Transport used for the connection check, packet writes, reply polling and the reply
        /// timeout in seconds.
        /// </summary>
        readonly Tract Road = Tract.Instance();
        /// <summary>
        /// Static, so it guards the device across every Protocol instance. A System.Threading.Mutex
        /// is owned by a thread and is reentrant: the owning thread passes WaitOne at once, and
        /// ReleaseMutex must run on the acquiring thread. For that reason each command method
        /// releases it in the same method that acquired it.
        /// </summary>
        static readonly Mutex busy = new Mutex();

        public event Action<string> Statusbar;
        /// <summary>
        /// Receives a percentage computed as currentCount * 100 / maxCount.
        /// </summary>
        public event Action<int> Progressbar;
        public event Action AsyncStart;
        public event Action AsyncFinish;
        /// <summary>
        /// Raised by the write commands before they serialize Conf, so any handler runs before
        /// configuration bytes are taken.
        /// </summary>
        public event Action StoreInterface;
        /// <summary>
        /// Holds complete framed packets as byte arrays. SendCommands peeks at the head and
        /// dequeues a packet only after its reply is accepted, so a packet that timed out stays at
        /// the head for the retry.
        /// </summary>
        readonly Queue CommandQueue = new Queue();
        public object Connect { get; private set; }

        /// <summary>
        /// Callers set this to stop an exchange. It is checked while waiting for a reply and after
        /// each accepted reply. Communicate clears it at the start of every exchange, retries
        /// included.
        /// </summary>
        public bool cancelAsync = false;
        public bool Polling { get; set; } = false;
        /// <summary>
        /// attemptsCount rises from 0 to 5 on successive timeouts before the user is asked, so up
        /// to five automatic resends follow the first attempt.
        /// </summary>
        readonly int attemptsMax = 5;
        /// <summary>
        /// Carried across the recursive Communicate calls of one exchange. It is reset only on
        /// success or when the user abandons after the retries run out.
        /// </summary>
        int attemptsCount = 0;
        int currentCount = 0;
        /// <summary>
        /// Set to the queue length by the first Communicate of an exchange and kept across retries,
        /// so progress keeps counting packets that are already done. ExchangeCompleted sets this
        /// and currentCount back to zero.
        /// </summary>
        int maxCount = 0;
        /// <summary>
        /// When true, an error reply with a heavy code stops the rest of the queue. Bulk reads and
        /// multi-page writes set it just before Communicate, and Communicate clears it afterwards.
        /// </summary>
        bool isBreakQueue = false;

        public Protocol() { }

        public void Close()
        {
        }

        /// <summary>
        /// Written into the cmd_id of every header. Being a byte, it wraps from 255 to 0.
        /// </summary>
        byte commandId = 0;

        /// <summary>
        /// Affects only packets queued after this call, because queued packets already hold their
        /// serialized id.
        /// </summary>
        public void SetCommandIdCounter()
        {
            commandId++;
        }

        #region AccessControl

        /// <summary>
        /// Waits up to one second for the busy mutex and returns false without owning it on a
        /// timeout. Only when silent is false does it show a blocking dialog and a status message.
        /// Every caller in this class goes through CheckConnReady with its default silent = true.
        /// </summary>
        bool TrySetMutex(bool silent = true)
        {
            if (busy.WaitOne(1000))
                return true;
            if (!silent)
            {
                // Dispatcher.Invoke blocks this thread until the dialog is closed. When
                // Application.Current is null, no dialog is shown.
                Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                {
                    new DialogMessage("Прибор занят. Выполняется предыдущая команда.").ShowDialog();
                }));
                Statusbar?.Invoke("Прибор занят. Выполняется предыдущая команда.");
            }
            return false;
        }

        /// <summary>
        /// A failed link check clears the queue, so packets queued before the link was lost are
        /// dropped instead of going out with the next exchange. The dialog and the "not connected"
        /// status appear only when silent is false.
        /// </summary>
        public bool CheckConnect(bool silent)
        {
            Statusbar?.Invoke("Ждите");
            if(!Road.CheckConnect())
            {
                CommandQueue.Clear();

                if (!silent)
                {
                    Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                    {
                        new DialogMessage(Road.NoConnMessage).ShowDialog();
                    }));
                    Statusbar?.Invoke("Прибор не подключен.");
                }
                return false;
            }
            return true;
        }

        readonly Random rand = new Random();

        /// <summary>
        /// Returns true only while holding the mutex. If the link check fails, it releases the
        /// mutex itself, so callers release it only after a true result and simply return false
        /// otherwise.
        /// </summary>
        bool CheckConnReady(bool silent = true)
        {
            if (!TrySetMutex(silent)) return false;
            if (!CheckConnect(silent))
            {
                busy.ReleaseMutex();
                return false;
            }
            return true;
        }

        #endregion

        #region Communication Low Level

        /// <summary>
        /// Runs one exchange over the current queue. An empty queue only sets the "no data" status
        /// and returns false, with no AsyncStart and no change to the counters. This is also what
        /// callers see when AddComm dropped their only packet.
        /// </summary>
        bool Communicate()
        {
            if (CommandQueue.Count == 0)
            {
                Statusbar?.Invoke("Нет данных для обмена");
                return false;
            }
            // Retry calls from ExchangeCompleted find maxCount already set and keep the original
            // total. Example: with 4 packets queued and 2 accepted before a timeout, the retry
            // restarts the bar at 2 * 100 / 4 = 50.
            if(maxCount == 0)
                maxCount = CommandQueue.Count;

            AsyncStart?.Invoke();
            Progressbar?.Invoke(currentCount * 100 / maxCount);
            cancelAsync = false;
            Log.Clear();

            // Paired with Road.EventStop, which ExchangeCompleted calls first.
            Road.EventStart();

            var taskArg = SendCommands(CommandQueue);

            var res = ExchangeCompleted(taskArg);
            // ExchangeCompleted may recurse into Communicate on a timeout. Because the flag is
            // cleared only after that whole chain returns, retries still stop on heavy errors.
            isBreakQueue = false;
            return res;
        }

        /// <summary>
        /// Outcome of one exchange attempt. ExchangeCompleted checks cancel first, then exception,
        /// breakQueue and timeOut, so the earliest of these flags decides when more than one is
        /// set.
        /// </summary>
        class ExchangeArg
        {
            public bool breakQueue;
            public bool cancel;
            public bool timeOut;
            public bool exception;
            public string msg;
            public ParseResult parseResult;
        }

        /// <summary>
        /// Sends packets one at a time, writing the next only after the previous reply was
        /// accepted. It returns at the first send failure, timeout, parse exception, cancel or
        /// heavy error and leaves the failing packet at the head of the queue. When every reply is
        /// accepted, the queue ends empty and msg holds the success text.
        /// </summary>
        private ExchangeArg SendCommands(Queue ComQueue)
        {
            ExchangeArg taskResult = new ExchangeArg();

            // An empty queue is reported as an exception with no message text.
            if (ComQueue.Count == 0)
            {
                taskResult.exception = true;
                return taskResult;
            }

            while (ComQueue.Count > 0)
            {
                var qu = (byte[])ComQueue.Peek();
                if (!Road.Write(qu))
                {
                    taskResult.exception = true;
                    taskResult.msg = "Ошибка отправки.";
                    return taskResult;
                }
                Log.Add(" >> " + BitConverter.ToString(qu));

                // The result is replaced by each reply, so only the last reply's parse result
                // reaches ExchangeCompleted and ErrorParser.
                taskResult = WaitAndParseCirtainResponse(qu);

                if (taskResult.timeOut)
                {
                    taskResult.msg = "Ошибка. Нет ответа.";
                    return taskResult;
                }

                // A packet that caused a heavy error is not dequeued here, but ExchangeCompleted
                // clears the whole queue afterwards.
                if (taskResult.exception || taskResult.cancel || taskResult.breakQueue) // if received answer with exception || cancel || break queue
                    return taskResult;
                
                ComQueue.Dequeue();                         //if received command successfully

                taskResult.msg = "Выполнено";
                currentCount++;
                Progressbar?.Invoke(currentCount * 100 / maxCount);
                // A cancel is seen here only after the current reply was accepted, so the packet
                // in flight always finishes or times out first.
                if (cancelAsync)
                {
                    taskResult.cancel = true;
                    return taskResult;
                }
            }

            return taskResult;
        }

        /// <summary>
        /// Polls the link every millisecond until data arrives and then parses it against the
        /// request. A reply with a bad header is logged and ignored, and the wait continues for
        /// another reply. The loop ends on the first valid header, on a timeout, on a cancel or on
        /// a parse exception.
        /// </summary>
        ExchangeArg WaitAndParseCirtainResponse(byte[] req)
        {
            ExchangeArg res = new ExchangeArg();

            DateTime start = DateTime.Now;
            do  // Если ответ не пришел в положенное время - выходим
            {
                while (!Road.DataAvailable()) // ждём пока не будет весь пакет загружен 
                {
                    if (cancelAsync)
                    {
                        res.cancel = true;
                        return res;
                    }

                    // The timeout counts from start, which restarts on each rejected reply.
                    // Example: with Timeout 3 and a bad reply after 2 seconds, a valid reply is
                    // still accepted up to about 5 seconds after sending.
                    if ((DateTime.Now - start).TotalSeconds > Road.Timeout)
                    {
                        res.timeOut = true;
                        return res;
                    }
                    Thread.Sleep(1);
                }

                var recData = Road.GetData();
                Log.Add(" << " + BitConverter.ToString(recData));
                
                try
                {
                    res.parseResult = new ReceivedDataParser().ParsePage(recData, req);
                    if (!res.parseResult.isValidHeader)
                    {
                        // At the retry limit, a rejected reply lowers attemptsCount by one. If
                        // this wait then times out, ExchangeCompleted allows one more automatic
                        // resend instead of asking the user.
                        if (attemptsCount == attemptsMax)
                            attemptsCount--;

                        start = DateTime.Now; // при неудовл. ответе пакет, оставляем время timeout для корректного ответа
                        Log.Add(" << Unsatisfactory response packet (above)");
                    }
                    else // хороший заголовок (на команду). Проверяем ошибку от контроллера если флаг стоит стоит не разбивать на страницы  
                    if (res.parseResult.isErrorPack && isBreakQueue)
                    {
                        // An error reply breaks the queue only when isBreakQueue is set and its
                        // code is heavy. Any other error reply counts as accepted and the next
                        // packet is sent.
                        if (HeavyError(res.parseResult.errorPack))  // ошибка тяжелая и мы бъем очередь
                        {
                            res.breakQueue = true;
                            return res;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the parser ends the exchange: a blocking dialog is shown,
                    // and the exception message becomes the status text.
                    Log.Err(ex);
                    Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
                    {
                        new DialogMessage("Ошибка при разборе пакета. " + ex.Message).ShowDialog();
                    }));
                    res.exception = true;
                    res.msg = ex.Message;
                    return res;
                }
            } while (!res.parseResult.isValidHeader && (DateTime.Now - start).TotalSeconds < Road.Timeout);

            // After a valid header, res carries the parse result and no flags, which SendCommands
            // treats as an accepted reply.
            return res;
        }

        /// <summary>
        /// Maps the exchange outcome to status text and a result, raises AsyncFinish, and resets
        /// the queue and counters. A timeout with attempts left instead returns the result of a
        /// fresh Communicate, skipping this cleanup, because the retry's own ExchangeCompleted does
        /// it.
        /// </summary>
        bool ExchangeCompleted(ExchangeArg Arg)
        {
            bool res = false;
            Road.EventStop();
            // cancelAsync is read as well as Arg.cancel, so a cancel requested after the last
            // accepted reply is still reported as a cancelled operation.
            if (cancelAsync || Arg.cancel)
            {
                Statusbar?.Invoke("Операция отменена");
                res = false;
            }
            else if (Arg.exception)
            {
                Statusbar?.Invoke(Arg.msg);
                res = false;
            }
            else if (Arg.breakQueue)
            {
                // The result comes from ErrorParser, which reads the error code held in Conf.
                res = ErrorParser();
            }
            else if (Arg.timeOut)
            {
                // Trace: attemptsCount 0 to 4 each trigger one logged resend and an increment. At
                // 5 the user is asked instead.
                if (attemptsCount < attemptsMax)
                {
                    Log.Add($" << Timeout occured. AttemptsCount={attemptsCount}");
                    attemptsCount++;
                    return Communicate();
                }
                else
                {
                    // After retries run out and maxCount is greater than 0, the user is asked
                    // whether to retry, except on Web, where the dialog only informs. The queue is
                    // cleared after firing AsyncFinish, so listeners of AsyncStart get a
                    // matching finish on this path.
                    if (maxCount > 0)
                    {
                        Statusbar?.Invoke("Прибор не ответил");
                        // Stays false when Application.Current is null, so the exchange is
                        // abandoned without asking.
                        bool? answer = false;
                        Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background,
                            new ThreadStart(delegate
                        {
                            if (CurrentDevice.CurCon != ConnectType.Web)
                            {
                                var dlg = new DialogMessage("Ошибка", "Прибор не отвечает. Повторить отправку команд?");
                                answer = dlg.ShowDialog();
                            }
                            else
                            {
                                new DialogMessage("Прибор не отвечает.").ShowDialog();
                                answer = false;
                            }
                        }));
                        // A user-requested retry leaves attemptsCount at the maximum, so the next
                        // timeout comes straight back to this dialog.
                        if (answer == true) return Communicate();
                        AsyncFinish?.Invoke();
                        attemptsCount = 0;
                        CommandQueue.Clear();
                        currentCount = 0;
                        maxCount = 0;
                        return false;
                    }
                }
            }
            else
            {
                // Success path. attemptsCount resets only here and on abandon. The result still
                // depends on the error code of the last reply when it is an error reply.
                Statusbar?.Invoke(Arg.msg);
                attemptsCount = 0;
                res = ErrorParser();
            }

            // Common cleanup for every outcome except the retry and abandon returns above.
            AsyncFinish?.Invoke();
            CommandQueue.Clear();
            currentCount = 0;
            maxCount = 0;

            return res;
        }

        /// <summary>
        /// An upper nibble of 2 in group_typepack marks an error reply (for example 0x23 &gt;&gt; 4
        /// = 2), and any other reply counts as success. For an error reply, the status shows the
        /// decoded code, code 249 also opens a Tie window, and the result is false only for heavy
        /// codes.
        /// </summary>
        bool ErrorParser()
        {
            if (Conf.Header.group_typepack >> 4 == 2)
            {
                Statusbar?.Invoke(new StateError().PinSpecificAndCommon(Conf.RespErrorCode));

                if (Conf.RespErrorCode.error == 249)
                {
                    Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background,
                        new ThreadStart(delegate
                        {
                            new OpenWindow<Tie>().Show();
                        }));
                }
                return !HeavyError(Conf.RespErrorCode);
            }
            return true;
        }

        /// <summary>
        /// Returns true for exactly the eight listed codes. Any other value, including one with no
        /// enum member, counts as not heavy.
        /// </summary>
        private bool HeavyError(RespErrorPack errorPack)
        {
            var errorCode = (ControlProtoError)errorPack.error;
            switch (errorCode)
            {
                case ControlProtoError.c_err_executing:
                case ControlProtoError.c_err_user_prog_lock:
                case ControlProtoError.c_err_user_prog_not_started:
                case ControlProtoError.c_err_wrong_new_password:
                case ControlProtoError.c_err_wrong_level_user:
                case ControlProtoError.c_err_wrong_password:
                case ControlProtoError.c_err_wrong_login:
                case ControlProtoError.c_err_wrong_adr_or_count_sectors:
                    return true;
            }
            return false;
        }

        #endregion        

        #region Communication High Level

        /// <summary>
        /// Queues an identity read ahead of the access command, so both go out in one exchange. The
        /// password bytes are copied into the start of an 8-byte buffer with the rest left zero.
        /// workPass must give at most 8 bytes, or Array.Copy throws. On Web connections, AddComm
        /// encrypts this access-group payload.
        /// </summary>
        public bool AccessOpenSession() //Command 11
        {
            if (!CheckConnReady()) return false;
            AddReadIdentCommand(0, 0, 0);
            var b = BitConverter.GetBytes(CurrentDevice.workPass);
            var b8 = new byte[8];
            Array.Copy(b, b8, b.Length);
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.access_gr, 0, 0, 0, (ushort)b8.Length, b8);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Access command 0x40 with an empty payload, so data_len is 4.
        /// </summary>
        public bool AcccessExtendSession() //Command 11
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.access_gr, 0x40, 0, 0, 0);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// controlType goes in the upper nibble and command in the lower one. Example: controlType
        /// 9 and command 2 give 0x92. command must be below 16, or it changes the upper nibble.
        /// </summary>
        public bool RulingCommon(byte controlType, byte command, byte part, byte nmb)//Command 30 - Ручное управление
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.control_gr, (byte)(controlType << 4 | command), part, nmb);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Upper nibble 0 selects the input form of the control command. Each of these four methods
        /// writes the Debug line before trying the mutex.
        /// </summary>
        public bool RulingInput(ControlCommandInput command, byte part, byte input) //cntrl_net.h:188 - Ручное управление по состоянию ШС
        {
            Debug.WriteLine("*** RulingInput *** ");
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.control_gr, (byte)(0 | (byte)command), part, input);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Upper nibble 1 with the output command in the low bits.
        /// </summary>
        public bool RulingOut(ControlCommandOutput command, byte part, byte indInPart) //cntrl_net.h:190 - Ручное управление по состоянию ВЫХ
        {
            Debug.WriteLine("*** RulingOut *** ");
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.control_gr, (byte)(1 << 4 | (byte)command), part, indInPart);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Upper nibble 9 with the part command, the same layout RulingCommon builds for
        /// controlType 9.
        /// </summary>
        public bool RulingPart(ControlCommandPart command, byte part, byte typeON) //cntrl_net.h:191 Ручное управление по режиму раздела
        {
            Debug.WriteLine("*** RulingPart *** ");
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.control_gr, (byte)(9 << 4 | (byte)command), part, typeON);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Upper nibble 8 with the zone command.
        /// </summary>
        public bool RulingZone(ControlCommandZone command, byte part, byte indInPart)  //cntrl_net.h:189 Ручное управление по состусоянию зоны
        {
            Debug.WriteLine("*** RulingZone *** ");
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.control_gr, (byte)(8 << 4 | (byte)command), part, indInPart);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Upper nibble 8 with the module number in the lower nibble (module 1 gives 0x81). The
        /// data length must be even, or AddComm drops the packet and Communicate returns false with
        /// the "no data" status.
        /// </summary>
        public bool FirmwareSetWebTarget(byte module, byte[] data)//Command (G7 + 8) 9.3
        {
            Debug.WriteLine("*** FirmwareSetWebTarget *** ");
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.update_gr, (byte)(8 << 4 | module), 0, 0, (ushort)data.Length, data);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;//module param 0 - ПС, 1 - ПУ
        }
        /// <summary>
        /// Upper nibble 12 with the module number, so module 1 gives 0xC1. The same even-length
        /// rule applies.
        /// </summary>
        public bool FirmwareSetLocalTarget(byte module, byte[] data)//Command (G7 + 12) 9.3.1
        {
            Debug.WriteLine("*** FirmwareSetLocalTarget *** ");
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.update_gr, (byte)(12 << 4 | module), 0, 0, (ushort)data.Length, data);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;//module param 0 - ПС-РП, 1 - ПУ-РП
        }

        /// <summary>
        /// Upper nibble 0 with the module number. type_param selects which information is read, and
        /// no payload is sent.
        /// </summary>
        public bool FirmwareReadCurVer(byte module, CUpdateInfoType type_param) //Command 9.3
        {
            Debug.WriteLine("*** FirmwareReadCurVer *** ");
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.update_gr, (byte)(0 << 4 | module), (byte)type_param, 0);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// The page number is split over two header bytes. Example: page 0x0102 gives type_param
        /// 0x01 and nmb_param 0x02.
        /// </summary>
        public bool FirmwareWriteBlock(byte module, ushort page, byte[] data)//Command (G7 + 9) 9.3
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.update_gr, (byte)(4 << 4 | module), (byte)(page >> 8), (byte)page, (ushort)data.Length, data);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// The list index becomes the page number, so pages go out in order from 0. With
        /// isBreakQueue set, a heavy error reply stops the remaining pages. A timeout retry resumes
        /// at the first page whose reply was not accepted.
        /// </summary>
        public bool FirmwareWriteBlocks(byte module, List <byte[]> pages)//Command (G7 + 9) 9.3
        {
            if (!CheckConnReady()) return false;
            for (ushort i = 0; i < pages.Count; i++)
            {
                AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.update_gr, (byte)(4 << 4 | module), (byte)(i >> 8), (byte)i, (ushort)pages[i].Length, pages[i]);
            }
            isBreakQueue = true;
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Shares upper nibble 8 with FirmwareSetWebTarget, but sends the control type in
        /// type_param and no payload.
        /// </summary>
        public bool FirmwareControlUpdate(byte module, CUpdateControlType type_param) //Command (G7 + 11) 9.3
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.update_gr, (byte)(8 << 4 | module), (byte)type_param, 0);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// The wireless system goes in bits 5 to 7 and the command in bits 0 to 4. Example: system
        /// 1 and command 3 give 0x23. command must be below 32. Rnd goes into nmb_param, and
        /// typeParam into type_param.
        /// </summary>
        public bool WrlsCommand(WirelessType wrlsSystem, byte command, byte Rnd, byte typeParam = 0, ushort PageSize = 0, byte[] PageData = null) //Command WRLS
        {
            if (!CheckConnReady()) return false;
            Debug.WriteLine("*** WrlsCommand AddComm*** ");
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.wireless_gr, (byte)((byte)wrlsSystem << 5 | command), typeParam, Rnd, PageSize, PageData);
                var isOK = Communicate();
            Debug.WriteLine("*** WrlsCommand taskResult " + isOK.ToString());
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// The byte size widens to PageSize, so this payload can be at most 255 bytes, and it must
        /// still be even.
        /// </summary>
        public bool WrlsCommandAstraM(CommandAstraM command, byte rnd, byte typeParam = 0, byte size = 0, byte[] data = null) //контол правильные
        {
            Debug.WriteLine("*** WrlsCommandAstraM *** ");
            return WrlsCommand(WirelessType.AstraM, (byte)command, rnd, typeParam, size, data);
        }

        /// <summary>
        /// The whole command byte is used in the header, with rnd as nmb_param.
        /// </summary>
        public bool WifiCommand(CommandWifi command, byte rnd, byte typeParam = 0, byte size = 0, byte[] data = null)
        {
            Debug.WriteLine("*** WifiCommand *** ");
            
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.wifi_modul_gr, (byte)command, typeParam, rnd, size, data);
            var isOK = Communicate();
            busy.ReleaseMutex();

            return isOK;
        }

        public bool WrlsCommandLadogaRKType(WirelessType type, CommandLadogaRK command, byte rnd, byte typeParam = 0, byte size = 0, byte[] data = null)
        {
            return WrlsCommand(type, (byte)command, rnd, typeParam, size, data);
        }

        /// <summary>
        /// Journal subcommands in log_gr: 0x00 here, 0x01 closes, 0x02 reads one portion, 0x03
        /// starts from an offset, 0x04 clears and 0x05 reads the time zone. JType goes in
        /// type_param.
        /// </summary>
        public bool JournalOpen(CLogType JType) //Command 110 L 
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x00, (byte)JType, 0, 0);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        public bool JournalGetTimeZone() //Command 118 L 
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x05, 0, 0, 0);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// One portion read per 64 records, then the close. Example: 130 records give ceil(130 /
        /// 64) = 3 reads plus the close, 4 packets; 0 records give only the close. No 0x00 open is
        /// queued here. With isBreakQueue set, a heavy error stops the reads.
        /// </summary>
        public bool JourmalReadAll(CLogType JType, ushort numberRecords) // Command 110 + 111 + 112 - Считать все записи журнала L 
        {
            if (!CheckConnReady()) return false;
            decimal numReq = Math.Ceiling((decimal)numberRecords / 64);
            for (int i = 0; i < numReq; i++)                                     // Command 111 L
            {
                AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x02, (byte)JType, 0, 0);
            }
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x01, (byte)JType, 0, 0);  //закрывает журнал  Command 110  L

            isBreakQueue = true;
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// The offset goes as a 2-byte payload in BitConverter's machine byte order. Portion reads
        /// follow, one per 64 records: offset 100 gives 2 reads, then the close.
        /// </summary>
        public bool JourmalReadLast(CLogType JType, ushort offset) //Command 113
        {
            // Command 113 - Read all records x(x1) L
            if (!CheckConnReady()) return false;
            var offsetB = BitConverter.GetBytes(offset);
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x03, (byte)JType, 0, (ushort)offsetB.Length, offsetB);
            
            decimal numReq = Math.Ceiling((decimal)offset / 64);
            for (int i = 0; i < numReq; i++)                                     // Command 111 -  считывание порции записей 	L
            {
                AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x02, (byte)JType, 0, 0);
            }
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x01, (byte)JType, 0, 0);  //закрывает журнал  Command 110  L
            
            isBreakQueue = true;
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Single 0x04 command with no payload.
        /// </summary>
        public bool JournalClear(CLogType JType) //Command 116
        {
            // Command 116 - Clear journal's records
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.log_gr, 0x04, (byte)JType, 0, 0);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// The packet is queued as given, without the header, CRC or Web scrambling that AddComm
        /// adds. The reply parser still receives it as the request.
        /// </summary>
        public bool SendRawData(byte[] Pack)//deprecated
        {
            if (!CheckConnReady()) return false;
            CommandQueue.Enqueue(Pack);
                var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }
        
        /// <summary>
        /// config_gr command 3 with type 3 and a 2-byte manufacturer payload in machine byte order,
        /// which passes the even-length check.
        /// </summary>
        public bool WrlsInit(ushort manufacturer)
        {
            if (!CheckConnReady()) return false;
            var manufacturerB = BitConverter.GetBytes(manufacturer);
            // Команда 21.3
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.config_gr, 3, 3, 0, (ushort)manufacturerB.Length, manufacturerB);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// config_gr command 3 with type 2, and nmb in nmb_param.
        /// </summary>
        public bool Calibrate(byte nmb)
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.config_gr, 3, 2, nmb);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// config_gr command 3 with type 1 and no payload.
        /// </summary>
        public bool AddKey()
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.config_gr, 3, 1, 0); // Command 21.3
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// identif_gr commands: 0 reads the device, 1 a module and 2 a pult, and the number goes in
        /// nmb_param.
        /// </summary>
        public bool ReadIdent() //Command 13  - Считать информацию об изделии
        {
            if (!CheckConnReady()) return false;
            AddReadIdentCommand(0, 0, 0);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK; 
        }

        public bool ReadIdentMod(byte mod) //Command 13  - Считать информацию об модуле
        {
            if (!CheckConnReady()) return false;            
            AddReadIdentCommand(1, 0, mod);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        public bool ReadIdentPult(byte pult) //Command 13  - Считать информацию об пульте
        {
            if (!CheckConnReady()) return false;
            AddReadIdentCommand(2, 0, pult);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// techno_gr commands: 0 is the device itself, 1 expansion modules, 2 message senders
        /// through TechMS, and 3 power supply.
        /// </summary>
        public bool TechBattery(CTechnoInPowSupplyType type) //Command 32  S 10.3  Батарейка и БП - техн. коммандцы
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.techno_gr, 3, (byte)type, 0);

            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        public bool TechItself(CTechnoDevRdType type) //Command 30  - С 10.2 Техн. команды
        {
            if (!CheckConnReady()) return false;

            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.techno_gr, 0, (byte)type, 0);

            var isOK = Communicate();
            busy.ReleaseMutex();

            return isOK;
        }

        public bool TechDevices(CTechnoExctModRdType type, byte nmb)//Command 31  - С 10.2 Техн. команды
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.techno_gr, 1, (byte)type, nmb);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        public bool ModulReadWorkspace(byte nmb) // Команда 31.1 - считать состояние модуля расширения.
        {
            return TechDevices(CTechnoExctModRdType.com_tech_rd_stat_e_modul, nmb);
        }

        public bool ModulReadStatusInfo(byte nmb) // Команда 31.0 - очитать текущую информацию о параметрах модуля.
        { 
            return TechDevices(CTechnoExctModRdType.com_tech_rd_techno_param_modul, nmb);
        }

        /// <summary>
        /// exp_modul_gr commands 5, 4 and 3 carry the module number in type_param rather than
        /// nmb_param.
        /// </summary>
        public bool ModulStartIdentify(byte nmb) //Команда 25.5 - идентифицировать модуль для ремонта.
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.exp_modul_gr, 5, nmb, 0);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        public bool CommandRemoveModule(byte nmb) //VN->MZ 13.8   Команда 25.4 
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.exp_modul_gr, 4, nmb, 0);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        public bool CommandAddReplaceModule(byte nmb) //VN->MZ  13.7  Команда 25.3
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.exp_modul_gr, 3, nmb, 0);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        public bool TechMS(CTechnoCommunCntrlType type, byte nmb) //Command 33
        {
            if (!CheckConnReady()) return false;
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.techno_gr, 2, (byte)type, nmb);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// These three wrappers pass their argument as nmb_param with a fixed TechMS type.
        /// </summary>
        public bool MSReadStateAll(byte SelectedMSId)
        {
            Debug.WriteLine("*** MSReadStateAll *** ");
            return TechMS(CTechnoCommunCntrlType.com_tech_rd_all_connect_stat, SelectedMSId);
        }

        public bool MSSendTest(byte SelectedMSChanId)
        {
            return TechMS(CTechnoCommunCntrlType.com_tech_send_test_inf_connect, SelectedMSChanId);
        }
        public bool MSSwitchSIM(byte SimNum)
        {
            return TechMS(CTechnoCommunCntrlType.com_tech_sim_set, SimNum);
        }

        //Command 21 - Запись конфигурации в прибор
        public bool WriteStorage(Spy spy)
        {
            // Queues every stored change for one exchange, in Storage order. Items with index -1
            // write whole blocks, and the rest write single sheets. For configuration loaded from
            // file, config_gr 4/1 and 4/2 packets surround the writes, addressed by CurrentDevice
            // serial and id rather than Conf.Header. isBreakQueue stays false, so error replies do
            // not stop later writes.
            if (!CheckConnReady()) return false;
            // Raised after the mutex is taken and before any block is serialized.
            StoreInterface?.Invoke();

            if (CurrentDevice.confFromFile)
            {
                AddComm(CurrentDevice.serNmb, CurrentDevice.devId, ControlGroups.config_gr, 4, 1, 0);
            }

            foreach (var item in spy.Storage)
            {
                if (item.index == -1)
                    AddBlockToWrite(item.block);
                else
                    AddToQueue(item.block, (byte)item.index);
            }

            if (CurrentDevice.confFromFile)
            {
                AddComm(CurrentDevice.serNmb, CurrentDevice.devId, ControlGroups.config_gr, 4, 2, 0);
            }

            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Queues a single sheet write. Users go to device index i + 1, while Gsm, Obj, Eth,
        /// Remote, Other, Wrls and Wifi always use index 0 and ignore i. Other writes both RS485
        /// and SNTP, and the whole-block writers write Other and Wifi through here.
        /// </summary>
        void AddToQueue(Blocks block, byte i)
        {
            switch (block)
            {
                case Blocks.Mod:
                    // The length comes from Marshal.SizeOf of the struct, which must be even to
                    // pass the alignment check in AddComm.
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_exp_modul, i, Serializer.ToRaw(Conf.Mod[i]), (ushort)Marshal.SizeOf(Conf.Mod[i]));
                    break;
                case Blocks.Out:
                    // OutToRaw runs twice, once for the bytes and once for the length, so both
                    // calls must return the same data.
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_out, i, Serializer.OutToRaw(i), (ushort)Serializer.OutToRaw(i).Length);
                    break;
                case Blocks.Zone:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_zone, i, Serializer.ToRaw(Conf.Zone[i]), (ushort)Marshal.SizeOf(Conf.Zone[i]));
                    break;
                case Blocks.Part:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_part, i, Serializer.PartToRaw(i), (ushort)Serializer.PartToRaw(i).Length);
                    break;
                case Blocks.Users:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_user_prof, (byte)(i + 1), Serializer.ToRaw(Conf.User[i]), (ushort)Marshal.SizeOf(Conf.User[i]));
                    break;
                case Blocks.Sh:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_loop_local, i, Serializer.LoopToRaw(i), (ushort)Serializer.LoopToRaw(i).Length);
                    break;
                case Blocks.Sens:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_sens_wireless, i, Serializer.ToRaw(Conf.LoopWrls[i]), (ushort)Marshal.SizeOf(Conf.LoopWrls[i]));
                    break;
                case Blocks.Gsm:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_gsm_prof, 0, Serializer.ToRaw(Conf.Gsm), (ushort)Marshal.SizeOf(Conf.Gsm));
                    break;
                case Blocks.Pult:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_pult, i, Serializer.ToRaw(Conf.Pult[i]), (ushort)Marshal.SizeOf(Conf.Pult[i]));
                    break;
                case Blocks.Obj:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_obj, 0, Serializer.ToRaw(Conf.Obj), (ushort)Marshal.SizeOf(Conf.Obj));
                    break;
                case Blocks.Eth:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_ethernet, 0, Serializer.ToRaw(Conf.Eth), (ushort)Marshal.SizeOf(Conf.Eth));
                    break;
                case Blocks.MS:
                    // A message-sender sheet takes two packets at the same index: the sender
                    // itself, then its filter.
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_mess_send, i, Serializer.ToRaw(Conf.MS[i]), (ushort)Marshal.SizeOf(Conf.MS[i]));
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_mess_filter, i, Serializer.ToRaw(Conf.MesSenderFilter[i]), (ushort)Marshal.SizeOf(Conf.MesSenderFilter[i]));
                    break;
                case Blocks.Remote:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_control_serv, 0, Serializer.ToRaw(Conf.ConfigServ), (ushort)Marshal.SizeOf(Conf.ConfigServ));
                    break;
                case Blocks.Other:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_rs485, 0, Serializer.ToRaw(Conf.RS485), (ushort)Marshal.SizeOf(Conf.RS485));
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_sntp_serv, 0, Serializer.ToRaw(Conf.Sntp), (ushort)Marshal.SizeOf(Conf.Sntp));
                    break;
                case Blocks.Wrls:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_wirelesss_master, 0, Serializer.ToRaw(Conf.WMConfig), (ushort)Marshal.SizeOf(Conf.WMConfig));
                    break;
                case Blocks.Wifi:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_wifi_modul, 0, Serializer.ToRaw(Conf.Wifi), (ushort)Marshal.SizeOf(Conf.Wifi));
                    break;         
            }
        }

        /// <summary>
        /// Queues the whole block. Wireless sensors are written only when their slot holds the
        /// wireless sensor ID, and the other slots are skipped.
        /// </summary>
        void AddBlockToWrite(Blocks block)
        {
            // Loop counts come from the CurrentDevice limits. Example: MaxMod 4 queues modules at
            // indices 0 to 3.
            switch (block)
            {
                case Blocks.Eth:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_ethernet, 0, Serializer.ToRaw(Conf.Eth), (ushort)Marshal.SizeOf(Conf.Eth));
                    break;
                case Blocks.Gsm:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_gsm_prof, 0, Serializer.ToRaw(Conf.Gsm), (ushort)Marshal.SizeOf(Conf.Gsm));
                    break;
                case Blocks.Mod:
                    // A byte counter, so the limit must stay below 256.
                    for (byte i = 0; i < CurrentDevice.MaxMod; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_exp_modul, i, Serializer.ToRaw(Conf.Mod[i]), (ushort)Marshal.SizeOf(Conf.Mod[i]));
                    }
                    break;
                case Blocks.MS:
                    for (byte i = 0; i < CurrentDevice.MaxMS; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_mess_send, i, Serializer.ToRaw(Conf.MS[i]), (ushort)Marshal.SizeOf(Conf.MS[i]));
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_mess_filter, i, Serializer.ToRaw(Conf.MesSenderFilter[i]), (ushort)Marshal.SizeOf(Conf.MesSenderFilter[i]));
                    }
                    break;
                case Blocks.Obj:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_obj, 0, Serializer.ToRaw(Conf.Obj), (ushort)Marshal.SizeOf(Conf.Obj));
                    break;
                case Blocks.Other:
                case Blocks.Wifi:
                    AddToQueue(block, 0);
                    break;
                case Blocks.Out:
                    for (byte i = 0; i < CurrentDevice.MaxLocalOut; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_out, i, Serializer.OutToRaw(i), (ushort)Serializer.OutToRaw(i).Length);
                    }
                    break;
                case Blocks.Part:
                    for (byte i = 0; i < CurrentDevice.MaxPart; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_part, i, Serializer.PartToRaw(i), (ushort)Serializer.PartToRaw(i).Length);
                    }
                    break;
                case Blocks.Pult:
                    for (byte i = 0; i < CurrentDevice.MaxPult; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_pult, i, Serializer.ToRaw(Conf.Pult[i]), (ushort)Marshal.SizeOf(Conf.Pult[i]));
                    }
                    break;
                case Blocks.Remote:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_control_serv, 0, Serializer.ToRaw(Conf.ConfigServ), (ushort)Marshal.SizeOf(Conf.ConfigServ));
                    break;
                case Blocks.Sens:
                    for (int i = 0; i < CurrentDevice.MaxWirelessSens; i++)
                    {
                        if (Conf.LoopWrls[i].SensID == Const.ID_WIRELESS_SENS)
                            AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_sens_wireless, (byte)i, Serializer.ToRaw(Conf.LoopWrls[i]), (ushort)Marshal.SizeOf(Conf.LoopWrls[i]));
                    }
                    break;
                case Blocks.Sh:
                    // The int index is cast to byte in the header.
                    for (int i = 0; i < CurrentDevice.MaxLocalLoops; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_loop_local, (byte)i, Serializer.LoopToRaw(i), (ushort)Serializer.LoopToRaw(i).Length);
                    }
                    break;
                case Blocks.Users:
                    for (byte i = 0; i < CurrentDevice.MaxUsers; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_user_prof, (byte)(i + 1), Serializer.ToRaw(Conf.User[i]), (ushort)Marshal.SizeOf(Conf.User[i]));
                    }
                    break;
                case Blocks.Wrls:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_wirelesss_master, 0, Serializer.ToRaw(Conf.WMConfig), (ushort)Marshal.SizeOf(Conf.WMConfig));
                    break;
                case Blocks.Zone:
                    for (byte i = 0; i < CurrentDevice.MaxZone; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_zone, i, Serializer.ToRaw(Conf.Zone[i]), (ushort)Marshal.SizeOf(Conf.Zone[i]));
                    }
                    break;
            }
        }

        /// <summary>
        /// Queues one sheet. isBreakQueue stays false, so an error reply still lets the exchange
        /// complete.
        /// </summary>
        public bool WriteCurrentSheet(Blocks block, byte i)
        {
            if (!CheckConnReady()) return false;
            StoreInterface?.Invoke();
            AddToQueue(block, i);
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Repeats the per-block layout of AddBlockToWrite, so a change to one block's packets must
        /// be made in both places.
        /// </summary>
        public bool WriteCurrentBlock(Blocks block)
        {
            if (!CheckConnReady()) return false;
            StoreInterface?.Invoke();
            
            switch (block)
            {
                case Blocks.Mod:
                    for (byte i = 0; i < CurrentDevice.MaxMod; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_exp_modul, i, Serializer.ToRaw(Conf.Mod[i]), (ushort)Marshal.SizeOf(Conf.Mod[i]));
                    }
                    break;
                case Blocks.Out:
                    for (byte i = 0; i < CurrentDevice.MaxLocalOut; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_out, i, Serializer.OutToRaw(i), (ushort)Serializer.OutToRaw(i).Length);
                    }
                    break;
                case Blocks.Zone:
                    for (byte i = 0; i < CurrentDevice.MaxZone; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_zone, i, Serializer.ToRaw(Conf.Zone[i]), (ushort)Marshal.SizeOf(Conf.Zone[i]));
                    }
                    break;
                case Blocks.Part:
                    for (byte i = 0; i < CurrentDevice.MaxPart; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_part, i, Serializer.PartToRaw(i), (ushort)Serializer.PartToRaw(i).Length);
                    }
                    break;
                case Blocks.Users:
                    for (byte i = 0; i < CurrentDevice.MaxUsers; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_user_prof, (byte)(i + 1), Serializer.ToRaw(Conf.User[i]), (ushort)Marshal.SizeOf(Conf.User[i]));
                    }
                    break;
                case Blocks.Sh:
                    for (int i = 0; i < CurrentDevice.MaxLocalLoops; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_loop_local, (byte)i, Serializer.LoopToRaw(i), (ushort)Serializer.LoopToRaw(i).Length);
                    }
                    break;
                case Blocks.Sens:
                    for (int i = 0; i < CurrentDevice.MaxWirelessSens; i++)
                    {
                        if (Conf.LoopWrls[i].SensID == Const.ID_WIRELESS_SENS)
                            AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_sens_wireless, (byte)i, Serializer.ToRaw(Conf.LoopWrls[i]), (ushort)Marshal.SizeOf(Conf.LoopWrls[i]));
                    }
                    break;
                case Blocks.Gsm:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_gsm_prof, 0, Serializer.ToRaw(Conf.Gsm), (ushort)Marshal.SizeOf(Conf.Gsm));
                    break;
                case Blocks.Pult:
                    for (byte i = 0; i < CurrentDevice.MaxPult; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_pult, i, Serializer.ToRaw(Conf.Pult[i]), (ushort)Marshal.SizeOf(Conf.Pult[i]));
                    }
                    break;
                case Blocks.Obj:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_obj, 0, Serializer.ToRaw(Conf.Obj), (ushort)Marshal.SizeOf(Conf.Obj));
                    break;
                case Blocks.Eth:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_ethernet, 0, Serializer.ToRaw(Conf.Eth), (ushort)Marshal.SizeOf(Conf.Eth));
                    break;
                case Blocks.MS:
                    for (byte i = 0; i < CurrentDevice.MaxMS; i++)
                    {
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_mess_send, i, Serializer.ToRaw(Conf.MS[i]), (ushort)Marshal.SizeOf(Conf.MS[i]));
                        AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_mess_filter, i, Serializer.ToRaw(Conf.MesSenderFilter[i]), (ushort)Marshal.SizeOf(Conf.MesSenderFilter[i]));
                    }
                    break;
                case Blocks.Remote:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_control_serv, 0, Serializer.ToRaw(Conf.ConfigServ), (ushort)Marshal.SizeOf(Conf.ConfigServ));
                    break;
                case Blocks.Other:
                case Blocks.Wifi:
                    AddToQueue(block, 0);
                    break;
                case Blocks.Wrls:
                    AddWriteConfig(CConfigTypeOP4M_1.cnfg_t_wirelesss_master, 0, Serializer.ToRaw(Conf.WMConfig), (ushort)Marshal.SizeOf(Conf.WMConfig));
                    break;
            }

            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        //Command 22 - Cчитать неструктурированные страницы
        public int ReadUnstruct()
        {
            // Returns -1 when the device is busy or unreachable, 1 on success and 0 on failure.
            // ControlsCreated is cleared before the pages are queued. Pages 0 to MaxUnstructPages
            // - 1 are read with config_gr 1/1, and a heavy error stops the rest.
            if (!CheckConnReady()) return -1;
            Const.ControlsCreated = false;
            for (byte i = 0; i < CurrentDevice.MaxUnstructPages; i++)
            {
                AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.config_gr, 1, 1, i);
            }
            isBreakQueue = true;
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK ? 1 : 0;
        }

        /// <summary>
        /// Reads one sheet at the given index. Users read sheet + 1 to match the write index, and a
        /// message sender takes two reads. A block with no case queues nothing, so Communicate
        /// returns false with the "no data" status.
        /// </summary>
        public bool ReadCurrentSheet(Blocks block, byte sheet = 0)
        {
            if (!CheckConnReady()) return false;
            switch (block)
            {
                case Blocks.Gsm:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_gsm_prof);
                    break;
                case Blocks.Eth:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_ethernet);
                    break;
                case Blocks.Mod:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_exp_modul);
                    break;
                case Blocks.Out:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_out);
                    break;
                case Blocks.Zone:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_zone);
                    break;
                case Blocks.Part:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_part);
                    break;
                case Blocks.Users:
                    ReadItem(sheet + 1, sheet + 2, CConfigTypeOP4M_1.cnfg_t_user_prof);
                    break;
                case Blocks.Sh:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_loop_local);
                    break;
                case Blocks.Sens:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_sens_wireless);
                    break;
                case Blocks.Pult:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_pult);
                    break;
                case Blocks.Obj:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_obj);
                    break;
                case Blocks.MS:
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_mess_send);
                    ReadItem(sheet, sheet + 1, CConfigTypeOP4M_1.cnfg_t_mess_filter);
                    break;
                case Blocks.Remote:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_control_serv);
                    break;
                case Blocks.Other:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_rs485);
                    break;
                case Blocks.Wrls:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_wirelesss_master);
                    break;
            }
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Reads every index of a block in one exchange, with isBreakQueue set so a heavy error
        /// reply stops the rest.
        /// </summary>
        public bool ReadCurrentBlock(Blocks block)
        {
            if (!CheckConnReady()) return false;

            switch (block)
            {
                case Blocks.Gsm:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_gsm_prof);
                    break;
                case Blocks.Eth:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_ethernet);
                    break;
                case Blocks.Mod:
                    ReadItem(0, CurrentDevice.MaxMod, CConfigTypeOP4M_1.cnfg_t_exp_modul);
                    break;
                case Blocks.Out:
                    ReadItem(0, CurrentDevice.MaxLocalOut, CConfigTypeOP4M_1.cnfg_t_out);
                    break;
                case Blocks.Zone:
                    ReadItem(0, CurrentDevice.MaxZone, CConfigTypeOP4M_1.cnfg_t_zone);
                    break;
                case Blocks.Part:
                    ReadItem(0, CurrentDevice.MaxPart, CConfigTypeOP4M_1.cnfg_t_part);
                    break;
                case Blocks.Users:
                    // This reads indices 1 to MaxUsers, the same range the writers send (1 to
                    // MaxUsers).
                    ReadItem(1, CurrentDevice.MaxUsers + 1, CConfigTypeOP4M_1.cnfg_t_user_prof);
                    break;
                case Blocks.Sh:
                    ReadItem(0, CurrentDevice.MaxLocalLoops, CConfigTypeOP4M_1.cnfg_t_loop_local);
                    break;
                case Blocks.Sens:
                    ReadItem(0, CurrentDevice.MaxWirelessSens, CConfigTypeOP4M_1.cnfg_t_sens_wireless);
                    break;
                case Blocks.Pult:
                    ReadItem(0, CurrentDevice.MaxPult, CConfigTypeOP4M_1.cnfg_t_pult);
                    break;
                case Blocks.Obj:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_obj);
                    break;
                case Blocks.MS:
                    ReadItem(0, CurrentDevice.MaxMS, CConfigTypeOP4M_1.cnfg_t_mess_send);
                    ReadItem(0, CurrentDevice.MaxMS, CConfigTypeOP4M_1.cnfg_t_mess_filter);
                    break;
                case Blocks.Remote:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_control_serv);
                    break;
                case Blocks.Other:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_rs485);
                    break;
                case Blocks.Wrls:
                    ReadItem(0, 1, CConfigTypeOP4M_1.cnfg_t_wirelesss_master);
                    break;
            }
            isBreakQueue = true;
            var isOK = Communicate();
            busy.ReleaseMutex();
            return isOK;
        }

        /// <summary>
        /// Reads the half-open range from num up to Max - 1. Example: ReadItem(3, 4, ...) queues
        /// one read at index 3, and num &gt;= Max queues none.
        /// </summary>
        void ReadItem(int num, int Max, CConfigTypeOP4M_1 param)
        {
            for (int i = num; i < Max; i++)
            {
                AddReadConfig(param, (byte)i);
            }
        }

        #endregion

        #region AddCommands Low level

        /// <summary>
        /// Frames one packet and appends it to the queue. The packet is a header followed by a data
        /// area of PageSize + 4 bytes: a 2-byte length field, the payload and a CRC-16. Example: an
        /// 8-byte payload gives data_len 12 and a message of header size + 12 bytes.
        /// </summary>
        void AddComm(uint obj_id, byte dev_id, ControlGroups group, byte command, byte type_param, byte nmb_param, ushort PageSize = 0, byte[] PageData = null)
        {
            // dev_id 0 addresses the packet by CurrentDevice.serNmb instead of the obj_id passed
            // in. serv_id is random in 1 to 65533, because the upper bound of Next is exclusive.
            var s = new ControlProtoHead
            {
                obj_id = dev_id == 0 ? CurrentDevice.serNmb : obj_id,
                cmd_id = commandId,
                dev_id = dev_id,
                group_typepack = (byte)group,
                command = command,
                type_param = type_param,
                nmb_param = nmb_param,
                serv_id = (ushort)rand.Next(1, 65534),
                data_len = (ushort)(2 + PageSize + 2) //размер данных +2 байта на размер пакета, + ctc crc
            };
            // The header CRC-8 covers every serialized header byte except the last, so head_crc
            // must stay the final byte of the layout. It is computed while head_crc is still zero,
            // and the header is serialized again once it is set.
            var q = Serializer.ToRaw(s);
            var r = q.Take(q.Length - 1).ToArray();
            s.head_crc = (byte)Crc.DowCrc8(0, r);

            var data = new byte[s.data_len];
            var msg = new byte[Marshal.SizeOf(s) + data.Length];
            Serializer.ToRaw((object) s).CopyTo(msg, 0); //Заполняем заголовок пакета
            var data_len = new byte[2];
            // The 2-byte array is new, so the first two data bytes are copied from zeros.
            Array.Copy(data_len, data, data_len.Length); //первые 2 байта

            if (PageSize > 0)
            {
                // On Web connections, only access and control payloads are encrypted, before they
                // are copied in and before the CRC is taken.
                if (CurrentDevice.CurCon == ConnectType.Web)
                {
                    Encrypting enc = new Encrypting(CurrentDevice.serNmb, CurrentDevice.remoteCode, CurrentDevice.sysId);

                    if (group == ControlGroups.access_gr || group == ControlGroups.control_gr)
                    {
                        enc.EncryptBlock(ref PageData);
                    }
                }
            
                // Throws when PageData is null or shorter than PageSize.
                Array.Copy(PageData, 0, data, data_len.Length, PageSize);

                // An odd length is logged and the method returns before enqueueing, so that packet
                // is never sent.
                if (PageSize % 2 != 0)
                {
                    Log.Err("Protocol.AddComm: Data not aligned to 2 byte");
                    return;
                }
            }

            var pd = data.Take(data.Length - 2).ToArray();
            // The CRC-16 covers all data bytes except the last two and is stored there in machine
            // byte order.
            var crcBytes = BitConverter.GetBytes((ushort)Crc.Kcrc16ft(0, pd));
            Array.Copy(crcBytes, 0, data, data.Length - crcBytes.Length, crcBytes.Length);
            
            // Scrambling follows the CRC, so the CRC is taken over unscrambled data. Only the data
            // area is scrambled, not the header.
            if (CurrentDevice.CurCon == ConnectType.Web)
            {
                Encrypting enc = new Encrypting(CurrentDevice.serNmb, CurrentDevice.remoteCode, CurrentDevice.sysId);
                enc.ScramblePacket(ref data);
            }

            // The data area starts right after the header, at offset Marshal.SizeOf(s).
            data.CopyTo(msg, Marshal.SizeOf(s));
            CommandQueue.Enqueue(msg);
        }
        void AddReadIdentCommand(byte command, byte type_param, byte nmb_param)
        {
            // Identification reads use the identif_gr group with no payload.
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.identif_gr,
                    command, 
                    type_param,
                    nmb_param);
        }

        void AddReadConfig(CConfigTypeOP4M_1 type_param, byte nmb_param)
        {
            // Config reads use command 1 with no payload, with the item type in type_param and the
            // index in nmb_param.
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.config_gr, 1, (byte)type_param, nmb_param);
        }

        void AddWriteConfig(CConfigTypeOP4M_1 type_param, byte nmb_param, byte[] PageData, ushort Size)
        {
            // Config writes use command 2 with the serialized item as payload, so Size must be
            // even and no larger than PageData.
            AddComm(Conf.Header.obj_id, Conf.Header.dev_id, ControlGroups.config_gr, 2, (byte)type_param, nmb_param,
                    Size, PageData); 
        }
        #endregion
    }
}
