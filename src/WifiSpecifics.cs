using System.ComponentModel;

namespace Fiber
{
    /// <summary>
    /// Numbering starts at 1 and success is 5, not 0, so a zero-equals-OK check does not hold for
    /// this enum.
    /// </summary>
    enum WifiSpecifics
    {
        // какая-то ошибка WiFi-модуля
        [Description("Ошибка WiFi модуля")] wifi_m_unknown_error_occurred = 1,

        // ошибка выделения памяти 
        [Description("Ошибка выделения памяти")] wifi_m_mem_allocat_error = 2,

        // поиск wifi сетей запущен
        [Description("Идет сканирование WiFi сетей")] wifi_m_browse_run = 3,

        // поиск wifi сетей завершен
        [Description("Все WiFi сети считаны")] wifi_m_browse_complete = 4,

        /// <summary>
        /// Success is the highest value here, unlike the other result enums in this namespace.
        /// </summary>
        [Description("WiFi ок")] wifi_m_no_error = 5,
    }
}
