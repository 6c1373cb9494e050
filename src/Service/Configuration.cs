/*
 * Holds a single process-wide object through which the program keeps the panel's raw state. The
 * header, data and error fields describe the last reply, and the block fields hold the
 * configuration records. The array lengths come from the CurrentDevice limits once, when Instance
 * first creates the object; later changes to those limits do not resize them.
 */
using Fiber.Model;
using Fiber.ModelRaw;

namespace Fiber.Service
{
    /// <summary>
    /// The one store of the panel's raw data: the last reply (header, payload, error) and every
    /// configuration block as the panel holds it. The arrays are sized by the panel's limits in
    /// CurrentDevice; ResetConfRaw fills a fresh configuration.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Created on the first call to Instance and then returned by every later call.
        /// </summary>
        private static Configuration instance;
        private static readonly object sync = new object();

        public static Configuration Instance()
        {
            // The lock makes two threads calling Instance for the first time get the same object.
            lock (sync)
                if (instance == null) instance = new Configuration();
            // Read outside the lock; once set, the reference is never replaced.
            return instance;
        }

        // последний ответ прибора
        public ControlProtoHead Header = new ControlProtoHead();
        /// <summary>
        /// Starts empty rather than null, so reading Length before any reply gives 0.
        /// </summary>
        public byte[] data = new byte[0];
        public RespErrorPack RespErrorCode = new RespErrorPack();

        // идентификация
        public ALLidentificators Info = new ALLidentificators();

        // блоки конфигурации
        public ObjConfig Obj = new ObjConfig();
        public EthernetConfig Eth = new EthernetConfig();
        public RS485Config RS485 = new RS485Config();
        public GSMProfileConf Gsm = new GSMProfileConf();
        public WrlsMasterConfig WMConfig = new WrlsMasterConfig();
        public ControlServerConfig ConfigServ = new ControlServerConfig();
        public SntpConfig Sntp = new SntpConfig();
        public WiFiConfig Wifi = new WiFiConfig();

        /// <summary>
        /// Arrays of reference types, so each slot is null until it is filled.
        /// </summary>
        public ZoneConfig[] Zone = new ZoneConfig[CurrentDevice.MaxZone];
        public PartConfig[] Part = new PartConfig[CurrentDevice.MaxPart];
        public OutConfig[] Out = new OutConfig[CurrentDevice.MaxLocalOut];
        public LoopLocalConfig[] Loop = new LoopLocalConfig[CurrentDevice.MaxLocalLoops];
        /// <summary>
        /// Index i holds the raw loop parameters that follow the header Loop[i]; the inner arrays
        /// start null.
        /// </summary>
        public byte[][] LoopUnion = new byte[CurrentDevice.MaxLocalLoops][];
        public SensWirelessConfig[] LoopWrls = new SensWirelessConfig[CurrentDevice.MaxWirelessSens];
        public ModConfig[] Mod = new ModConfig[CurrentDevice.MaxMod];
        public PultConfig[] Pult = new PultConfig[CurrentDevice.MaxPult];
        public MessagSenderConfig[] MS = new MessagSenderConfig[CurrentDevice.MaxMS];
        /// <summary>
        /// Sized like MS, so filter i goes with sender i.
        /// </summary>
        public MessagSenderFilter[] MesSenderFilter = new MessagSenderFilter[CurrentDevice.MaxMS];
        public UserConfig[] User = new UserConfig[CurrentDevice.MaxUsers];
        /// <summary>
        /// Fixed at 16 entries, unlike the arrays sized from CurrentDevice.
        /// </summary>
        public LoginTypeArmedPart[] TypeON = new LoginTypeArmedPart[16];

        // параметры шлейфа по его типу (содержимое LoopUnion)
        public GuardSinglConf GuardSing = new GuardSinglConf();
        public GuardDoublConf GuardDoubl = new GuardDoublConf();
        public FireConf Fire = new FireConf();
        public TechnoConf Tech = new TechnoConf();

        // неструктурированный файл конфигурации
        public byte[] UnstructData = new byte[CurrentDevice.MaxUnstructSize];

        // беспроводная система
        public AstraMNetParametrs AstraMNetConf = new AstraMNetParametrs();
        public LadogaRKNetParametrs LadogaRKNetConf = new LadogaRKNetParametrs();
        public LadogaRKAddNetParametrs LadogaRKAddNetConf = new LadogaRKAddNetParametrs();
        public RegSensResultAstraM RegSensResAstraM = new RegSensResultAstraM();
        public RegSensResultLadogaRK RegSensResLadogaRK = new RegSensResultLadogaRK();

        // обновление прошивки
        public FirmwareUpdateStatus frmUpdState = new FirmwareUpdateStatus();

        // журнал
        public FullRecordJournal[] JRecord = new FullRecordJournal[CurrentDevice.MaxJournals];

        /// <summary>
        /// Private, so Instance is the only way to get the object.
        /// </summary>
        private Configuration()
        {
        }
    }
}
