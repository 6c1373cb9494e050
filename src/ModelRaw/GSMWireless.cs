/*
 * Declares enumerations that pair a numeric code with a Russian display label through the
 * System.ComponentModel Description attribute: the sensor models of two wireless families, the
 * kind of wireless system, and the Wi-Fi connection states. None of them holds behavior. The
 * number is what a variable of the enum stores. The label is read from the attribute through
 * reflection, and the member name is not used for it.
 */
namespace Fiber.ModelRaw
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using Xceed.Wpf.Toolkit.Core.Converters;

    using static System.Collections.Specialized.BitVector32;

    /// <summary>
    /// Датчики
    /// </summary>
    public enum SensTypeAstraM
    {
        /// <summary>
        /// Codes are explicit and sparse, running from 9 up to 235, so a raw value such as 17 or 18
        /// casts to this enum without error but matches no named member; Enum.IsDefined tells such
        /// values apart from listed models.
        /// </summary>
        [Description("Астра-6131 (изв. звуковой разбития стекла в режиме РК2)")] a_m_dev_type_AK_2 = 9,
        [Description("Астра-6131 (изв. звуковой разбития стекла)")] a_m_type_ak = 10,
        [Description("Астра-3321 (изв. магнитоконтакный)")] a_m_type_smk = 11,
        [Description("Астра-5131, Астра-7(изв. оптико электронный обычный)")] a_m_type_ik = 12,
        [Description("Астра-5121 (изв. оптико электронный с защитой от животных)")] a_m_type_ikm = 13,
        [Description("Астра-3321 (изв. магнитоконтакный в режиме универсального передатчика РПДУ)")] a_m_type_rpdu = 14,
        [Description("РПД Астра-РИ (изв. в режиме РИ-М охранного типа)")] a_m_type_rpdo = 15,
        [Description("Астра-8 исп. РК(изв. совмещенный ИК + АК)")] a_m_type_ika = 16,
        [Description("Астра-3321 (тревожная кнопка в режиме с контролем канала)")] a_m_type_kts = 19,
        [Description("РПДК Астра-РИ-М (тревожная кнопка)")] a_m_type_ktsu = 20,
        [Description("Астра-3551(датчик положения)")] a_m_type_dp = 25,
        [Description("Астра-421(изв. дымовой, односторонний)")] a_m_type_ips = 40,
        [Description("Астра-421 РК2 (изв. дымовой, двусторонний)")] a_m_type_ipd = 41,
        [Description("Астра-4511 (изв. ручной, односторонний)")] a_m_type_iprs = 42,
        [Description("Астра-4511 РК2(изв. ручной, двусторонний)")] a_m_type_iprd = 43,
        [Description("Астра-431  РК2 (тепловой, двухсторонний )")] a_m_dev_type_IPT_RK2 = 44,
        [Description("РПД Астра-РИ (изв. в режиме РИ-М пожарного типа)")] a_m_type_rpdp = 47,
        [Description("Астра-8531 (считыватель Rfid)")] a_m_dev_type_SK = 55,
        /// <summary>
        /// This attribute sits on its own line and applies to the member declared on the next line,
        /// a_m_dev_type_SZO with code 68.
        /// </summary>
        [Description("Астра-2331 Оповещатель охранный комбинированный радиоканальный") ]
        a_m_dev_type_SZO = 68,
        [Description("Астра-8231 (блок реле батарейный)")] a_m_dev_type_BRR = 69,
        [Description("Астра-8731 (блок реле 'розетка'")] a_m_dev_type_RRU = 71,
        [Description("Астра-3731 Детектор температурный радиоканальный")] a_m_dev_type_IT = 87,
        [Description("Астра-361 исп. РК (датчик утечки воды)")] a_m_type_duv = 89,
        [Description("РПУ или РР Астра- РИМ в режмие ретранслятора")] a_m_type_rtr = 235
    }

    /// <summary>
    /// Codes are explicit and contiguous from 0 to 33, so a raw number n names a member exactly
    /// when 0 &lt;= n &lt;= 33; for example, 14 maps to foton_12_rk and 33 to brv_rk.
    /// </summary>
    public enum SensTypeLadogaRK
    {
        [Description("БРШС-РК-РТР")] brshs_rk_rtr = 0,
        [Description("БРШС-РК-РТР исп.1")] brshs_rk_rtr_variant_1 = 1,
        [Description("БРШС-РК-485 исп.1")] brshs_rk_485_variant_1 = 2,
        [Description("БРШС-РК-РТР исп.2")] brshs_rk_rtr_variant_2 = 3,
        [Description("ПД-РК")] pd_rk = 4,
        [Description("МК-РК")] mk_rk = 5,
        [Description("МК-РК исп.1")] mk_rk_variant_1 = 6,
        [Description("МК-РК исп.2")] mk_rk_variant_2 = 7,
        [Description("МК-РК исп.3")] mk_rk_variant_3 = 8,
        [Description("МК-РК исп.4")] mk_rk_variant_4 = 9,
        [Description("ИПР-РК")] ipr_rk = 10,
        [Description("КТС-РК")] kts_rk = 11,
        [Description("ПУВ-РК")] puv_rk = 12,
        [Description(" КТС-РК исп.1")] kts_rk_variant_1 = 13,
        [Description("Фотон-12-РК")] foton_12_rk = 14,
        [Description("Фотон-19РК")] foton_19_rk = 15,
        [Description("Фотон-Ш2-РК")] foton_sh2_rk = 16,
        [Description("Фотон-12Б-РК")] foton_12b_rk = 17,
        [Description("Пирон-8-РК")] piron_8_rk = 18,
        [Description("Пирон-8Б-РК")] piron_8B_rk = 19,
        [Description("Пирон-Ш2-РК")] piron_sh2_rk = 20,
        [Description("Пирон-4-РК")] piron_4_rk = 21,
        [Description("Пирон-5-РК")] piron_5_rk = 22,
        [Description("Стекло-3РК")] steklo_3_rk = 23,
        [Description("СТЗ-РК")] ctz_rk = 24,
        [Description("СТЗ-РК исп.1")] ctz_rk_variant_1 = 25,
        [Description("Грань-РК")] gran_rk = 26,
        [Description("Трубач-РК")] trubach_rk = 27,
        [Description("Трубач-T-РК")] trubach_t_rk = 28,
        [Description("Цельсий-РК")] celsiy_rk = 29,
        /// <summary>
        /// celsiy_rk_2 has the same label text as celsiy_rk, so the two can only be told apart by
        /// their numbers, 29 and 30, and not by the label.
        /// </summary>
        [Description("Цельсий-РК")] celsiy_rk_2 = 30,
        [Description("Звон-РК")] zvon_rk = 31,
        [Description("БКВ-РК")] bkv_rk = 32,
        [Description("БРВ-РК")] brv_rk = 33,
    }

    /// <summary>
    /// Members take implicit values 0 to 3 in declaration order, with None as 0, so
    /// default(WirelessType) and a zero-filled field both read as None.
    /// </summary>
    public enum WirelessType
    {
        [Description("Нет")] None,
        [Description("Астра - М")] AstraM,
        [Description("Ладога - РК")] LadogaRK,
        [Description("Ладога - РКИ")] LadogaRKI
    }

    /// <summary>
    /// Values count up by one from the explicit 0, so CONNECTING is 1 and DEACTIVATED is 4.
    /// ESP_STA_CONNECT_STATE_MAX follows at 5, which equals the number of states declared before
    /// it.
    /// </summary>
    public enum WifiStates : int
    {
        [Description("Модуль wifi выключен")] ESP_STA_CONNECT_STATE_INACTIVE = 0,
        /// <summary>
        /// The %ssid% token is literal text in the label. Nothing in this enum substitutes it, so
        /// it stays as written unless the code showing the label replaces it.
        /// </summary>
        [Description("Подключаемся к %ssid% ...")]  ESP_STA_CONNECT_STATE_CONNECTING,
        [Description("Подключено к %ssid%")]  ESP_STA_CONNECT_STATE_CONNECTED,
        [Description("Ожидание...")]  ESP_STA_CONNECT_STATE_WAIT_NEXT_ATTEMPT,  
        [Description("Wifi сервис выключен")]  ESP_STA_CONNECT_STATE_DEACTIVATED,
        [Description("")]  ESP_STA_CONNECT_STATE_MAX
    }
}
