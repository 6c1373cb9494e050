using Fiber.ControllerRaw;
using Fiber.Service;
namespace Fiber.Model
{
    /// <summary>
    /// Global static state of the connected device; the Max* defaults here are overwritten by
    /// Constants.SetVal once a device type is known.
    /// </summary>
    public class CurrentDevice
  {
   public static DeviceType CurDev = DeviceType.NoDevice;
   public static ConnectType CurCon = ConnectType.NoConnect;
   //параметры считанные из устройства - текущие
   public static bool confLoaded = false; // загружена конфигурация 
   public static bool confFromFile = false; // получена из файла
   public static uint serNmb = 0; // серийный номер
   public static byte devId = 0; // код устройства - подбирается по версии
   public static uint remoteCode = 0x00000000; // код дистанционного управления
   public static uint sysId = 0x00000000; // системный код
   public static uint workPass = 0; // рабочий пароль
   public static int MaxUsers = 64;// количество пользователей
   public static int MaxTypeON = 4;// количество типов объектовых номеров для передачи отчетов на ПЦН
   public static int MaxGroup = 8;// количество групп
   public static int MaxMS = 4;// количество каналов МС
   public static int MaxInterfacesMS = 8;//количество внешних интерфейсов каналов МС
   public static int MaxPult = 4;// количество интерфейсов ПЦН
   public static int MaxSim = 2;// количество симкарт
   public static int MaxFunctOutputs = 6;// колисество функциональных выходов
   public static int MaxLocalOut = 24;// количество локальных выходов
   public static int MaxOutInPart = 32;// колисество выходов модуля ЛОГИКА4 в разделе
   public static int MaxLocalLoops = 256;// количество локальных шлейфов
   public static int MaxMod = 7;// количество модулей
   public static int MaxDev = 3;// количество устройств (шлейфы + ПУ + логика)
   public static int MaxPart = 32;// количество разделов
   public static int MaxZone = 64;// количество зон
   public static int MaxWirelessSens = 256;// количество беспроводных датчиков
   public static int MaxLoopsInZone = 16;// максимальное количество шлейфов в зоне
   public static int MaxInternalEvents = 128;// количество внутренних событий
   public static int MaxJournals = 65535;// количество записей в пожарном и служебном журналах
   public static int MaxUnstructPages = 17;// максимальная страница неструктурированных данных
   public static int MaxUnstructSize = 19288;// максимальный размер неструктурированных данных
  }
    
    internal static class Constants
    {
        /// <summary>
        /// Runs at most once: after Const.ControlsCreated is set, later calls return immediately,
        /// so switching device type does not change the limits.
        /// </summary>
        public static void SetVal(DeviceType device)
        {
            if (Const.ControlsCreated) return;
            // Device types not listed leave devId unchanged; the same codes are mapped back by
            // intToDeviceType.
            switch (device)
            {
                case DeviceType.OP4Gsm: CurrentDevice.devId = 71; break;
                case DeviceType.OP4GsmEth: CurrentDevice.devId = 74; break;
                case DeviceType.OP4GsmV2: CurrentDevice.devId = 75; break;
                case DeviceType.OP4GsmV2Eth: CurrentDevice.devId = 76; break;
                case DeviceType.OP4GsmCompact: CurrentDevice.devId = 77; break;
                case DeviceType.OP4GsmCompactEth: CurrentDevice.devId = 79; break;


            }
            CurrentDevice.MaxUsers = 64;
            CurrentDevice.MaxGroup = 8;
            CurrentDevice.MaxPult = 4;
            CurrentDevice.MaxTypeON = 4;
            CurrentDevice.MaxSim = 2;
            CurrentDevice.MaxMod = 7;
            CurrentDevice.MaxLocalLoops = 48;
            // Derived from MaxDev, so MaxDev must hold its final value before this line runs.
            CurrentDevice.MaxLocalOut = CurrentDevice.MaxDev * Const.MaxOutInMod;
            CurrentDevice.MaxOutInPart = 32;
            CurrentDevice.MaxFunctOutputs = 6;
            CurrentDevice.MaxTypeON = 4;
            CurrentDevice.MaxMS = 1;
            CurrentDevice.MaxInterfacesMS = 8;
            CurrentDevice.MaxInternalEvents = 128;
            CurrentDevice.MaxWirelessSens = 128;
            CurrentDevice.MaxJournals = 65535;
            CurrentDevice.MaxLoopsInZone = 16;
            CurrentDevice.MaxZone = 32;
            CurrentDevice.MaxPart = 4;
            CurrentDevice.MaxUnstructPages = 19;
            CurrentDevice.MaxUnstructSize = 19288;
            // The raw blocks are reset after the limits are set, since their sizes may depend on
            // them; the flag is set last so a throw here lets a later call retry.
            new ResetConfRaw().ResetRawBlock(Blocks.All);
            Const.ControlsCreated = true;
        }
        /// <summary>
        /// Inverse of the codes in SetVal; any unknown code gives NoDevice.
        /// </summary>
        public static DeviceType intToDeviceType (int device)
        {
            switch (device)
            {
                case 71: return DeviceType.OP4Gsm;
                case 74: return DeviceType.OP4GsmEth;
                case 75: return DeviceType.OP4GsmV2;
                case 76: return DeviceType.OP4GsmV2Eth;
                case 77: return DeviceType.OP4GsmCompact;
                case 79: return DeviceType.OP4GsmCompactEth;
                default: return DeviceType.NoDevice;
            }
        }

    }
}
