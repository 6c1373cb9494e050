namespace Fiber.Service
{
    /// <summary>
    /// Values shared by the whole program: timings, files, and the ids that mark an occupied
    /// record in the panel's configuration blocks (a record whose id differs is empty).
    /// </summary>
    public static class Const
    {
        /// <summary>Пауза между запросами состояния, мс</summary>
        public const int PollingInterval = 1000;

        /// <summary>Имя пользователя программы, вошедшего в систему</summary>
        public static string CurrentUserAccount = "";

        /// <summary>Элементы управления созданы под тип прибора</summary>
        public static bool ControlsCreated = false;

        /// <summary>Файл пользователей программы (добавляется к папке профилей)</summary>
        public const string FileDataBase = @"\Fiber\users.db";

        // Признаки занятой записи в блоках конфигурации
        public const ushort ID_OBJECT = 0x0001;
        public const ushort ID_PARTITION = 0x0002;
        public const ushort ID_ZONE = 0x0003;
        public const ushort ID_LOOP_LOCAL = 0x0004;
        public const ushort ID_OUTPUT = 0x0005;
        public const ushort ID_USER = 0x0006;
        public const ushort ID_PULT = 0x0007;
        public const ushort ID_WIRELESS_CONTRL = 0x0008;
        public const byte ID_WIRELESS_SENS = 0x09;

        /// <summary>Шлейфов в одном модуле</summary>
        public const int MaxLoopInMod = 16;
        /// <summary>Выходов в одном модуле</summary>
        public const int MaxOutInMod = 8;
        /// <summary>Записей базовых станций в блоке беспроводной системы</summary>
        public const int MaxTalraliaUALE = 4;
        /// <summary>Допустимый разброс порогов сопротивления при сравнении</summary>
        public const int ThrResSpread = 2;
    }
}
