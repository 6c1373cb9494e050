/*
 * Reads the device's event journal through the Protocol object, turns the packed records into a
 * DataTable for the view, and filters or exports that table. A read command first asks for the
 * device time zone, then opens the journal selected by VJType and fills the shared
 * Configuration.JRecord array with the last records or all of them. GetJrn decodes each
 * secure-journal record into a row that holds a timestamp, a message made from the records table
 * and its category flags. It then adjusts times around clock changes and reverses the rows.
 * FilterJournal builds a RowFilter from the date, category and number fields. Excel export runs on
 * a BackgroundWorker, and Protocol events feed the status text, the progress value and the busy
 * flag.
 */
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace Fiber.ViewModel
{
    /// <summary>
    /// Every public setter raises OnPropertyChanged with its own property name. GetJrn replaces DT
    /// with a new table instead of clearing it, and that replacement is what lets bindings pick up
    /// new data.
    /// </summary>
    public class JournalsViewModel : INPC
    {
        /// <summary>
        /// Names appended to the wrong-voltage message, chosen by sLog.us_zone as a 1-based index,
        /// so entries 1 to 8 are valid. Each entry is padded with trailing spaces to one width, and
        /// that padding stays in the appended text.
        /// </summary>
        private List<string> sysTroubleTypes = new List<string>()
        {
            "5В питания ПС-24                   ",
            "5В внутреннего питания прибора      ",
            "12В питания прибора                ",
            "блока питания 12В                  ",
            "питания выходов 12В                ",
            "12В питания пожарных датчиков      ",
            "12В питания внешних потребителей   ",
            "питания GSM модуля                 "
        };

        // Класс, предназначенный для реализации связзи между строкой описывающей сообщение и необходимыми
        // категориями. В таблицу вставляются категории и соответствующие значения
        // Одной строке может соответствовать несколько категорий
        // категории соответствуют группам сигналов которые превращаются в определенном цвет
        // Любое сообщение обязательно должно относиться к определенным категориям
        // records содержит исчерпывающий перечень сообщений и должен совпадать с сообщениями в протоколе обмена 

        private class Rec
        {
            /// <summary>
            /// Space-separated words, each used directly as a column name in GetJrn. Every word
            /// must equal one of alarm, tech, guard, fault or armed, because writing to a DataRow
            /// by an unknown column name throws.
            /// </summary>
            public string categories;
            /// <summary>
            /// Two text templates. GetJrn picks one by format_line, which is 0 or 1 after its range
            /// check. The templates use the placeholders {Part}, {Zone}, {Par1} and {Par2}, which
            /// are filled from the decoded log.
            /// </summary>
            public string[] lines;
        }

        /// <summary>
        /// The list position is the event code: GetJrn indexes this list with the low byte of the
        /// packed record. Inserting or removing an entry shifts the meaning of every later code,
        /// and a code equal to or above Count yields no row.
        /// </summary>
        private List<Rec> records = new List<Rec>()
        {
            new Rec { categories = "alarm guard", lines = new string[2] { "Пожарная тревога, Раздел {Part}, Зона {Zone}", "Отмена пожарной тревоги, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Нажата кнопка \"Пожар\", Раздел {Part}, Зона {Zone}", "Сброшена кнопка \"Пожар\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Нажата кнопка \"Тревога\", Раздел {Part}, Зона {Zone}", "Сброшена кнопка \"Тревога\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"Охрана\", Раздел {Part}, Зона {Zone}", "Восстановлена зона \"Охрана\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"Периметр\", Раздел {Part}, Зона {Zone}", "Восстановлена зона \"Периметр\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"Внутренняя\", Раздел {Part}, Зона {Zone}", "Восстановлена зона \"Внутренняя\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"24х часовая\", Раздел {Part}, Зона {Zone}", "Восстановлена зона \"24х часовая\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"Вход выход\", Раздел {Part}, Зона {Zone}", "Восстановлена зона \"Вход выход\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"Снят-проблема\", Раздел {Part}, Зона {Zone}", "Тревога в зоне  \"Взят-тревога\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"Внешная\", Раздел {Part}, Зона {Zone}", "Восстановлена зона \"Внешная\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога в зоне \"Тампер\", Раздел {Part}, Зона {Zone}", "Восстановлена зона \"Тампер\", Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Вероятная тревога, Раздел {Part}, Зона {Zone}", "Отмена вероятной тревоги, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Отсутствие сетевого питания прибора", "Восстановление сетевого питания прибора" } },
            new Rec { categories = "tech", lines = new string[2] { "Низкое напряжение аккумулятора прибора", "Напряжение аккумулятора прибора в норме" } },
            new Rec { categories = "tech fault", lines = new string[2] { "Сброс системы", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Изменение программы/настройки прибора", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Удаленное изменение программы/настройки прибора", "Системная ошибка" } },
            new Rec { categories = "alarm tech", lines = new string[2] { "Прекращение работы системы", "Старт работы системы" } },
            new Rec { categories = "tech", lines = new string[2] { "Неудача при тесте аккумулятора прибора", "Выполнен тест аккумулятора прибора" } },
            new Rec { categories = "tech", lines = new string[2] { "Аккумулятор прибора отсутствует или неисправен", "Системная ошибка" } },
            new Rec { categories = "alarm tech", lines = new string[2] { "Удаленный программный сброс", "Системная ошибка" } },
            new Rec { categories = "guard fault", lines = new string[2] { "Неисправность оповещателя, Раздел {Part}, Оповещатель {Zone}", "Отмена неисправности оповещателя, Раздел {Part}, Оповещатель {Zone}" } },
            new Rec { categories = "guard tech", lines = new string[2] { "Обнаружена радиопомеха", "Системная ошибка" } },
            new Rec { categories = "tech guard", lines = new string[2] { "Шлейф неисправен, Раздел {Part}, Зона {Zone}", "Шлейф исправен, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech guard", lines = new string[2] { "Шлейф оборван, Раздел {Part}, Зона {Zone}", "Восстановление обрыва шлейфа, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech guard", lines = new string[2] { "Шлейф коротко замкнут, Раздел {Part}, Зона {Zone}", "Восстановление короткого замыкания шлейфа, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech guard", lines = new string[2] { "Пожарный шлейф неисправен, Раздел {Part}, Зона {Zone}", "Пожарный шлейф исправен, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Снятие раздела с охраны пользователем, Раздел {Part}, Пользователь {Zone}", "Взятие раздела на охрану пользователем, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Автоматическое снятие с охраны, Раздел {Part}", "Автоматическое взятие на охрану, Раздел {Part}" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Отмена тревоги пользователем, Раздел {Part}, Пользователь {Zone}", "Системная ошибка" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Снятие с охраны пользователем {Zone}, Раздел {Part}", "Взятие под охрану пользователем {Zone}, Раздел {Part}, Тип постановки {Par2} " } },
            new Rec { categories = "alarm guard armed", lines = new string[2] { "Неавторизованное снятие с охраны переключателем, Раздел {Part}", "Неавторизованное взятие на озрану переключателем, Раздел {Part}" } },
            new Rec { categories = "alarm tech guard fault armed", lines = new string[2] { "Ошибка постановки, Раздел {Part}, Пользователь {Zone}", "Системная ошибка" } },
            new Rec { categories = "guard", lines = new string[2] { "Ввод некорректного кода, Раздел {Part}, Локальный модуль {Zone}", "Системная ошибка" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Отметка ГБР на объекте, Раздел {Part}, Пользователь {Zone}", "Сброс отиетки ГБР на объекте, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Переодическое тестовое сообщение прибора", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Вход в режим программирования, Раздел {Part}, Пользователь {Zone}", "Выход из режима программирования, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Вход в режим удаленного программирования, Раздел {Part}, Пользователь {Zone}", "Выход из режима удалееного программирования, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Выход из режима программирования", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Удаленный выход из режима программирования", "Системная ошибка" } },
            new Rec { categories = "guard", lines = new string[2] { "Установлен флаг пользователя, Раздел {Part}, Пользователь {Zone}", "Сброшен флаг пользователя, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "alarm tech guard", lines = new string[2] { "Отсутствует связь с охранным сервером", "Восстановилась связь с охранным сервером" } },
            new Rec { categories = "alarm tech fault", lines = new string[2] { "Неисправность телефонной линии 1", "Восстановление телефонной линии 1" } },
            new Rec { categories = "alarm tech fault", lines = new string[2] { "Неисправность телефонной линии 2", "Восстановление телефонной линии 2" } },
            new Rec { categories = "tech", lines = new string[2] { "Переодическое тестовое СМС сообщение", "Системная ошибка" } },
            new Rec { categories = "guard", lines = new string[2] { "Обход 24-часовой зоны, Раздел {Part}, Пользователь {Zone}", "Системная ошибка" } },
            new Rec { categories = "alarm guard armed", lines = new string[2] { "Снятие с охраны под принуждегнием, Раздел {Part}, Пользователь {Zone}", "Взятие на охрану под принуждегнием, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога дымового детектора, Раздел {Part}, Зона {Zone}", "Восстановление дымового детектора, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога теплового детектора, Раздел {Part}, Зона {Zone}", "Восстановление теплового детектора, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога детектора пламени, Раздел {Part}, Зона {Zone}", "Восстановление детектора пламени, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Вероятная пожарная тревога, Раздел {Part}, Зона {Zone}", "Отмена вероятной пожарной тревоги, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech fault", lines = new string[2] { "Неисправность системной периферии, Модуль {Part}, Локальный прибор {Zone}", "Восстановление системной периферии, Модуль {Part}, Локальный прибор {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Локальная линия (шина) оборвана", "Восстановлен обрыв локальной линии (шины)" } },
            new Rec { categories = "tech", lines = new string[2] { "Локальная линия (шина) коротко замкнута", "Восстановлено короткое замыккание локальной линии (шины)" } },
            new Rec { categories = "alarm tech fault", lines = new string[2] { "Неисправность модуля расширения, Модуль {Part}, Локальный прибор {Zone}", "Модуль расширения восстановлен, Модуль {Part}, Локальный прибор {Zone}" } },
            new Rec { categories = "tech fault", lines = new string[2] { "Неисправность питания модуля расширения, Модуль {Part}, Локальный прибор {Zone}", "Питания модуля расширения в норме, Модуль {Part}, Локальный прибор {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Аккумулятор модуля расширения разряжен, Модуль {Part}, Локальный прибор {Zone}", "Аккумулятор модуля расширения заряжен, Модуль {Part}, Локальный прибор {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Перезагрузка модуля расширения, Модуль {Part}, Локальный прибор {Zone}", "Системная ошибка" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тампер модуля расширения сработал, Модуль {Part}, Локальный прибор {Zone}", "Тампер модуля расширения восстановлен, Модуль {Part}, Локальный прибор {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Отсутствует сетевое питание модуля расширения, Модуль {Part}, Локальный прибор {Zone}", "Восстановлено сетевое питание модуля расширения, Модуль {Part}, Локальный прибор {Zone}" } },
            new Rec { categories = "tech fault", lines = new string[2] { "Неудача самотестирования внешнего модуля, Модуль {Part}, Локальный прибор {Zone}", "Самотестирования внешнего модуля закончено, Модуль {Part}" } },
            new Rec { categories = "alarm tech guard fault", lines = new string[2] { "Проблема или неисправность датчика, Раздел {Part}, Зона {Zone}", "Неисправность датчика восстановлена, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Потеря контроля радиодатчика, Раздел {Part}, Зона {Zone}", "Контроль за радиодатчиком восстановлен, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Потеря контроля модуля расширения, Модуль {Part}, Локальный прибор {Zone}", "Контроль за модулем расширения восстановлен, Модуль {Part}, Локальный прибор {Zone}" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Тревога тампера датчика, Раздел {Part}, Зона {Zone}", "Тампер датчика восстановлен, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "guard", lines = new string[2] { "Разряжена батарея радиодатчика, Раздел {Part}, Зона {Zone}", "Батарея радиодатчика в норме, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Высокая чувствительность детектора дыма, Раздел {Part}, Зона {Zone}", "Чувствительность детектора дыма в норме, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Низкая чувствительность детектора дыма, Раздел {Part}, Зона {Zone}", "Чувствительность детектора дыма в норме, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Высокая чувствительность детектора охраны, Раздел {Part}, Зона {Zone}", "Чувствительность детектора охраны в норме, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Низкая чувствительность детектора охраны, Раздел {Part}, Зона {Zone}", "Чувствительность детектора охраны в норме, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech fault", lines = new string[2] { "Ошибка самодиагностики датчика, Раздел {Part}, Зона {Zone}", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Сигнал о техническом обслуживании, Раздел {Part}, Зона {Zone}", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Ручной тест, Раздел {Part}, Пользователь {Zone}", "Ручной тест закончен, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Перегрузка источника питания, Модуль {Part}, Локальный прибор {Zone}", "Системная ошибка" } },
            new Rec { categories = "alarm guard", lines = new string[2] { "Медицинская тревога, Раздел {Part}, Зона {Zone}", "Системная ошибка" } },
            new Rec { categories = "tech fault", lines = new string[2] { "Авария. Модуль {Part}. Неправильное напряжение ", "Отмена аварии. Модуль {Part}. Неправильное напряжение " } },
            new Rec { categories = "guard armed", lines = new string[2] { "Обход зоны при взятии, Раздел {Part}, Зона {Zone}", "Отмена обхода зоны при взятии, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "guard", lines = new string[2] { "Обход пожарной зоны, Раздел {Part}, Зона {Zone}", "Отмена обхода пожарной зоны, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "guard", lines = new string[2] { "Обход зоны охраны, Раздел {Part}, Зона {Zone}", "Отмена обхода зоны охраны, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Ввод корректного кода, Модуль {Part}, Пользователь {Zone}", "Системная ошибка" } },
            new Rec { categories = "guard fault armed", lines = new string[2] { "Неудача автоматической постановки, Раздел {Part}", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Системное время/дата изменены", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Журнал событий очищен", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Пожарный тест, Раздел {Part}, Зона {Zone}", "Пожарный тест, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Дебиторская задолженность, Раздел {Part}, Пользователь {Zone}", "Системная ошибка" } },
            new Rec { categories = "tech", lines = new string[2] { "Разряжена батарея радиодатчика, Раздел {Part}, Зона {Zone}", "Заменена батарея радиодатчика, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "alarm tech guard fault armed", lines = new string[2] { "Протокол: Ошибка постановки, Раздел {Part}, Пользователь {Zone}, Интерфейс {Par1}, Тип постановки {Par2}", "Системная ошибка" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Протокол: Снятие раздела с охраны пользователем, Раздел {Part}, Пользователь {Zone}, Интерфейс {Par1}", "Протокол: Взятие раздела на охрану пользователем, Раздел {Part}, Пользователь {Zone}, Интерфейс {Par1}, Тип постановки {Par2}" } },
            new Rec { categories = "alarm guard armed", lines = new string[2] { "Протокол: Снятие с охраны пользователем, Раздел {Part}, Пользователь {Zone}, Интерфейс {Par1}", "Протокол: Взятие на охрану пользователем, Раздел {Part}, Пользователь {Zone}, Интерфейс {Par1}, Тип постановки {Par2}" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Протокол: Снятие с охраны переключателем, Раздел {Part}, Пользователь {Zone}, Интерфейс {Par1}", "Протокол: Взятие под охрану переключателем, Раздел {Part}, Пользователь {Zone}, Интерфейс {Par1}, Тип постановки {Par2}" } },
            new Rec { categories = "alarm guard armed", lines = new string[2] { "Тревога при выходе, Раздел {Part}, Зона {Zone}", "Системная ошибка" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Системная ошибка", "Частичная постановка, Раздел {Part}, Пользователь {Zone}" } },
            new Rec { categories = "guard", lines = new string[2] { "Открыта зона, Раздел {Part}, Зона {Zone}", "Восстановлена зона, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Утечка газа, Раздел {Part}, Зона {Zone}", "Устранена утечка газа, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Протечка воды, Раздел {Part}, Зона {Zone}", "Устранена протечка воды, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Превышение температуры, Раздел {Part}, Зона {Zone}", "Устранено превышение температуры, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "tech", lines = new string[2] { "Температура ниже нормы, Раздел {Part}, Зона {Zone}", "Температура вернулась в норму, Раздел {Part}, Зона {Zone}" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Пользователь {Zone} в помещении, Раздел {Part}", "Системная ошибка" } },
            new Rec { categories = "guard armed", lines = new string[2] { "Снятие раздела {Part} с охраны, Пользователь {Zone}", "Взятие раздела {Part} на охрану, Пользователь {Zone}" } },
            new Rec { categories = "guard", lines = new string[2] { "Протокол: Обход пожарной зоны, Раздел {Part}, Зона {Zone}, Интерфейс {Par1}, Пользователь {Par2}", "Протокол: Отмена обхода пожарной зоны, Раздел {Part}, Зона {Zone}, Интерфейс {Par1}, Пользователь {Par2}" } },
            new Rec { categories = "guard", lines = new string[2] { "Протокол: Обход охранной зоны, Раздел {Part}, Зона {Zone}, Интерфейс {Par1}, Пользователь {Par2}", "Протокол: Отмена обхода охранной зоны, Раздел {Part}, Зона {Zone}, Интерфейс {Par1}, Пользователь {Par2}" } },
            new Rec { categories = "guard", lines = new string[2] { "Протокол: Обход 24-часовой зоны, Раздел {Part}, Зона {Zone}, Интерфейс {Par1}, Пользователь {Par2}", "Протокол: Отмена обхода 24-часовой зоны, Раздел {Part}, Зона {Zone}, Интерфейс {Par1}, Пользователь {Par2}" } },
        };

        /// <summary>
        /// Shared singleton. After each awaited proto call, its Header and data are read as that
        /// call's reply, and its JRecord array is the record buffer that GetJrn walks.
        /// </summary>
        private Configuration Conf = Configuration.Instance();
        private Tract Road = Tract.Instance();
        private Authorization Auth = new Authorization();
        /// <summary>
        /// One Protocol per view model. The constructor subscribes to its events, and
        /// CancelAsyncOperation sets its cancelAsync flag.
        /// </summary>
        private Protocol proto = new Protocol();

        private Command filter;
        private Command resetFilter;
        private Command read;
        private Command readLast;
        private Command clear;
        private Command saveToExcel;
        private Command cancelOperation;

        /// <summary>
        /// Starts as an empty table with no columns and gets its schema only in GetJrn. A filter
        /// that names columns fails before the first read, and FilterJournal catches and logs that
        /// failure.
        /// </summary>
        private DataTable dt = new DataTable();
        private string statusbar;

        /// <summary>
        /// Text of the Part, Zone, User and Modul filter fields. FilterJournal adds a condition
        /// only when the text parses as an int, so an empty field or non-numeric text is ignored.
        /// </summary>
        private string part;
        private string zone;
        private string user;
        private string modul;

        /// <summary>
        /// Cast to CLogType to choose which journal is opened, read or cleared.
        /// </summary>
        private int vJType = 0;
        private int progressbar = 0;
        /// <summary>
        /// True between proto's AsyncStart and AsyncFinish events, through StartAsync and EndAsync.
        /// </summary>
        private bool cancelAsync = false;
        private DateTime? fromDate;
        private DateTime? toDate;
        /// <summary>
        /// Selected index in CategoryItems, cast straight to SignalGroup. ResetFiltersUI sets it to
        /// -1, which matches no switch case and so adds no category condition.
        /// </summary>
        private int categoryInd;
        private System.Collections.ObjectModel.ObservableCollection<string> categoryItems;

        #region Command
        /// <summary>
        /// Each command is created on the first get and cached, so every binding receives the same
        /// instance. The same pattern is used for all seven commands below.
        /// </summary>
        public Command Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = new Command((obj) =>
                    {
                        FilterJournal();
                    }, true);
                }
                return filter;
            }
        }
        public Command ResetFilter
        {
            get
            {
                if (resetFilter == null)
                {
                    resetFilter = new Command((obj) =>
                    {
                        ResetFilterJournal();
                    }, true);
                }
                return resetFilter;
            }
        }

        public Command Read
        {
            get
            {
                if (read == null)
                {
                    read = new Command((obj) =>
                    {
                        ReadEntireJournal();
                    }, true);
                }
                return read;
            }
        }
        public Command ReadLast
        {
            get
            {
                if (readLast == null)
                {
                    readLast = new Command((obj) =>
                    {
                        ReadLastJournal();
                    }, true);
                }
                return readLast;
            }
        }
        public Command Clear
        {
            get
            {
                if (clear == null)
                {
                    clear = new Command((obj) =>
                     {
                         ClearJournal();
                     }, true);
                }
                return clear;
            }
        }

        public Command SaveToExcel
        {
            get
            {
                if (saveToExcel == null)
                {
                    saveToExcel = new Command((obj) =>
                    {
                        SaveJournalToExcel();
                    }, true);
                }
                return saveToExcel;
            }
        }

        public Command CancelOperation
        {
            get
            {
                if (cancelOperation == null)
                {
                    cancelOperation = new Command((obj) =>
                    {
                        CancelAsyncOperation();
                    }, true);
                }
                return cancelOperation;
            }
        }
        #endregion



        /// <summary>
        /// Процедура вызывается когда полностью закончен обмен данными.
        /// </summary>
        /// <param name="shiftUTC">Часовой пояс</param>
        private void GetJrn(decimal shiftUTC = 0)
        {
            // Clears the filter fields because the new table is built with no RowFilter, so the
            // form must not show criteria that are no longer applied.
            ResetFiltersUI();

            // Assigning through DT raises the change notification. Rows from the previous read are
            // dropped with the old table.
            DT = new DataTable();
            // ID is numbered from 1 in the order rows are added, which is device order.
            // ReverseDatabase copies the values with ImportRow, so the IDs then run downward in
            // the displayed table.
            DataColumn cID = DT.Columns.Add("ID", typeof(int));
            cID.AllowDBNull = false;
            cID.Unique = true;
            cID.ReadOnly = true;
            cID.AutoIncrement = true;
            cID.AutoIncrementSeed = 1;
            cID.AutoIncrementStep = 1;

            DT.Columns.Add("Date", typeof(DateTime));
            DT.Columns.Add("Signal", typeof(string));
            // Filled only for the clock-change message and left DBNull otherwise. TimeProcessing
            // uses it to find those rows.
            DT.Columns.Add("TimeOld", typeof(DateTime));

            // The five flag columns carry exactly the words used in Rec.categories. Flags a record
            // does not list stay DBNull rather than false, so a condition such as alarm = True
            // excludes those rows.
            DT.Columns.Add("alarm", typeof(bool));
            DT.Columns.Add("tech", typeof(bool));
            DT.Columns.Add("guard", typeof(bool));
            DT.Columns.Add("fault", typeof(bool));
            DT.Columns.Add("armed", typeof(bool));

            // Each of these columns stays DBNull unless the rendered text contains the matching
            // label word.
            DT.Columns.Add("Part", typeof(int));
            DT.Columns.Add("Zone", typeof(int));
            DT.Columns.Add("User", typeof(int));
            DT.Columns.Add("Modul", typeof(int));

            #region Обработка записей журнала
            // The read methods allocate JRecord with MaxJournals slots, and slots not filled
            // remain null. The loop stops at the first null, so only records stored before it are
            // shown, and an array with every slot null gives an empty table.
            foreach (FullRecordJournal jrn in Conf.JRecord)
            {
                if (jrn == null) break;


                // Unpacks the 16-bit pack: bits 0-7 are the event code, 8-11 number_line, 12-13
                // format_line and 14-15 log_id. Example: 0x5123 gives events 35, number_line 1,
                // format_line 1 and log_id 1.
                int events = jrn.LogRecord.pack & 0xFF;
                int number_line = (jrn.LogRecord.pack >> 8) & 0x0F;
                int format_line = (jrn.LogRecord.pack >> 12) & 0x03;
                int log_id = (jrn.LogRecord.pack >> 14) & 0x03;

                // Only log_secure produces rows. The techno and system cases add nothing to the
                // table.
                switch ((CLogType)log_id)
                {
                    #region Журнал событий
                    case CLogType.log_secure:
                        // Reinterprets the raw CurrentLog bytes as a SecLog, which supplies
                        // partition, us_zone and param_1 to param_3.
                        SecLog sLog = Fiber.Service.Serializer.FromRaw<Fiber.ModelRaw.SecLog>(jrn.LogRecord.CurrentLog);
                        // Skips records whose code has no entry in records, and records whose
                        // format_line is 2 or 3, since each Rec has only two templates.
                        if ((events < records.Count) && (format_line <= 1))
                        {
                            DataRow r = DT.NewRow();
                            // shiftUTC is in hours and may be a quarter-hour fraction, so it is
                            // converted to seconds. Example: 3.25 gives 11700, which is truncated
                            // to an int before it is added.
                            decimal delta = shiftUTC * (decimal)(3600);
                            // timestamp counts seconds from the Unix epoch. Example: timestamp 0
                            // with a shift of 3 gives 03:00 on the epoch day.
                            DateTime jrnDate = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(jrn.timestamp + (int)delta);
                            r["Date"] = jrnDate;
                            // The anonymous object provides the values for the template
                            // placeholders. Par1 is the description of param_1 read as an
                            // InterfaceType. Example: partition 2 and us_zone 5 turn "…, Раздел
                            // {Part}, Зона {Zone}" into "…, Раздел 2, Зона 5".
                            string jrnLine = records[events].lines[format_line].Inject(new
                            {
                                Part = sLog.partition.ToString(),
                                Zone = sLog.us_zone.ToString(),
                                Par1 = Fiber.Service.EnumHelper.Description((InterfaceType)sLog.param_1),
                                Par2 = sLog.param_2.ToString()
                            });
                            r["Signal"] = jrnLine;
                            // For the clock-change message, the old time is rebuilt with param_2
                            // as the low 16 bits and param_3 as the high 16 bits, then shifted by
                            // the same delta. Example: param_2 0x1234 and param_3 0x5678 give
                            // 0x56781234 seconds.
                            if (jrnLine.Contains("Системное время/дата изменены"))
                            {
                                UInt32 time = sLog.param_2 + (uint)(sLog.param_3 << 16);
                                DateTime jrnDateOld = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(time + (int)delta);
                                r["TimeOld"] = jrnDateOld;
                            }

                            // The columns are chosen by searching the rendered text, not by the
                            // event code. Zone, User and Modul all receive us_zone, and Part is
                            // set only when the word "Раздел" appears. So for "Модуль {Part},
                            // Локальный прибор {Zone}" texts, the Modul column gets us_zone and
                            // Part stays empty.
                            if (jrnLine.Contains("Раздел")) r["Part"] = sLog.partition;
                            if (jrnLine.Contains("Зона")) r["Zone"] = sLog.us_zone;
                            if (jrnLine.Contains("Пользователь")) r["User"] = sLog.us_zone;
                            if (jrnLine.Contains("Модуль")) r["Modul"] = sLog.us_zone;

                            // This message's template has no Zone placeholder, so us_zone is not
                            // shown as a number and serves only to choose the text that is
                            // appended.
                            if (jrnLine.Contains("Неправильное напряжение"))
                            {
                                // us_zone is used as a 1-based index into sysTroubleTypes. Values
                                // 1..8 add the fixed-width text; 0 and larger values add the raw number.
                                if (sLog.us_zone >= 1 && sLog.us_zone <= sysTroubleTypes.Count)
                                {
                                    // Appended with no separator. The template already ends with a
                                    // space.
                                    jrnLine += sysTroubleTypes[sLog.us_zone - 1];
                                    r["Signal"] = jrnLine;
                                }
                                else
                                    r["Signal"] = jrnLine + " Параметр-" + sLog.us_zone;
                            }

                            // Every listed word sets its flag column to true. Example: "alarm tech
                            // fault" sets three flags, and guard and armed stay DBNull.
                            string[] categories = records[events].categories.Split(' ');
                            foreach (string category in categories)
                            {
                                r[category] = true;
                            }
                            // Added only after all fields are set, so the AutoIncrement ID follows
                            // the order in which the device records are read.
                            DT.Rows.Add(r);
                        }
                        break;
                    #endregion

                    #region Технологический журнал
                    case CLogType.log_techno:
                        // The technology record is deserialized, but no row is added for it.
                        TechLog tLog = Serializer.FromRaw<TechLog>(jrn.LogRecord.CurrentLog);
                        break;

                    #endregion

                    #region Системный журнал
                    case CLogType.log_system:
                        break;
                        #endregion
                }
            }
            #endregion

            // TimeProcessing runs before ReverseDatabase because it treats row i-1 as the record
            // read just before row i.
            TimeProcessing();
            ReverseDatabase();
        }

        /// <summary>
        /// Clone copies only the schema, including the ID column settings. ImportRow then copies
        /// each row from last to first with its values, so IDs are kept and not renumbered.
        /// </summary>
        private void ReverseDatabase()
        {
            DataTable reversedT = new DataTable();
            reversedT = DT.Clone();
            for (int DTIndex = DT.Rows.Count - 1; DTIndex >= 0; DTIndex--)
                reversedT.ImportRow(DT.Rows[DTIndex]);
            DT = reversedT;
        }

        /// <summary>
        /// Starts at 1 because row 0 has no earlier row to correct. For each clock-change row, the
        /// gap between the new time (Date) and the old time (TimeOld) is applied to the rows before
        /// it. Example: TimeOld 00:05 and Date 10:05 give 10 hours, so a previous row at 00:03
        /// becomes 10:03.
        /// </summary>
        private void TimeProcessing()
        {
            for (int i = 1; i < DT.Rows.Count; i++)
            {
                if (DT.Rows[i].Field<DateTime?>("TimeOld") != null)
                {
                    TimeSpan delta = DT.Rows[i].Field<DateTime>("Date").Subtract(DT.Rows[i].Field<DateTime?>("TimeOld").Value);
                    EditTime(i - 1, delta);
                }
            }
        }

        /// <summary>
        /// Устанавливает корректную дату в соответствии с окончательно записанным временем
        /// </summary>
        private void EditTime(int i, TimeSpan delta)
        {
            // Recursion walks backward one row per call. It stops at the table start, at another
            // clock-change row whose own gap already covers earlier rows, or at the first row
            // whose year is not 2016 as checked here.
            if (i < 0) return;
            if (DT.Rows[i].Field<DateTime?>("TimeOld") != null) return;
            if (DT.Rows[i].Field<DateTime>("Date").Year == 2016)
            {
                DT.Rows[i]["Date"] = DT.Rows[i].Field<DateTime>("Date").Add(delta);
                EditTime(--i, delta);
            }
        }

        #region Filters
        /// <summary>
        /// Joins every active criterion with AND into a DataView RowFilter expression. The From
        /// bound is exclusive and the To bound is inclusive, and both dates are inserted as their
        /// default string form in quotes. Example: FromDate set, Alarm chosen and Part "3" give
        /// "Date &gt; '…' AND alarm = True AND Part = 3".
        /// </summary>
        private void FilterJournal()
        {
            try
            {
                string filter = "";
                if (FromDate.HasValue)
                    filter = "Date > '" + FromDate + "'";
                if (ToDate.HasValue)
                {
                    if (filter.IsNullOrEmpty() == false)
                    {
                        filter += " AND ";
                    }
                    filter = filter + "Date <= '" + ToDate + "'";
                }

                // An index with no matching case, such as -1 after a reset, adds no category
                // condition. true.ToString() writes "True", a boolean literal the expression
                // syntax accepts.
                SignalGroup group = (SignalGroup)CategoryInd;

                switch (group)
                {
                    case SignalGroup.Alarm:
                        if (filter.IsNullOrEmpty() == false)
                        {
                            filter += " AND ";
                        }
                        filter = filter + "alarm = " + true.ToString();
                        break;

                    case SignalGroup.Tech:
                        if (filter.IsNullOrEmpty() == false)
                        {
                            filter += " AND ";
                        }
                        filter = filter + "tech = " + true.ToString();
                        break;

                    case SignalGroup.Guard:
                        if (filter.IsNullOrEmpty() == false)
                        {
                            filter += " AND ";
                        }
                        filter = filter + "guard = " + true.ToString();
                        break;

                    case SignalGroup.Fault:
                        if (filter.IsNullOrEmpty() == false)
                        {
                            filter += " AND ";
                        }
                        filter = filter + "fault = " + true.ToString();
                        break;

                    case SignalGroup.Armed:
                        if (filter.IsNullOrEmpty() == false)
                        {
                            filter += " AND ";
                        }
                        filter = filter + "armed = " + true.ToString();
                        break;
                }

                int partInd = 0;
                // TryParse accepts any int, including negative numbers and zero. Text that does
                // not parse leaves this criterion out.
                if (int.TryParse(Part, out partInd))
                {
                    if (filter.IsNullOrEmpty() == false)
                        filter += " AND ";
                    filter = filter + "Part = " + partInd;
                }

                int zoneInd = 0;
                if (int.TryParse(Zone, out zoneInd))
                {
                    if (filter.IsNullOrEmpty() == false)
                        filter += " AND ";
                    filter = filter + "Zone = " + zoneInd;
                }

                int userInd = 0;
                if (int.TryParse(User, out userInd))
                {
                    if (filter.IsNullOrEmpty() == false)
                        filter += " AND ";
                    filter = filter + "User = " + userInd;
                }

                int modulInd = 0;
                if (int.TryParse(Modul, out modulInd))
                {
                    if (filter.IsNullOrEmpty() == false)
                        filter += " AND ";
                    filter = filter + "Modul = " + modulInd;
                }

                // Applying the expression refilters the bound view at once. A malformed or
                // unbindable expression throws, and the catch below logs it.
                DT.DefaultView.RowFilter = filter;
            }
            catch (Exception e)
            {
                Log.Err(e);
            }

        }

        /// <summary>
        /// Clears only the bound fields. ResetFilterJournal also clears the view's filter, while
        /// GetJrn needs only this part because its new table is unfiltered.
        /// </summary>
        private void ResetFiltersUI()
        {
            Part = "";
            Zone = "";
            User = "";
            Modul = "";
            CategoryInd = -1;
            FromDate = null;
            ToDate = null;
        }

        /// <summary>
        /// Сброс фильтра на форме
        /// </summary>
        private void ResetFilterJournal()
        {
            ResetFiltersUI();
            DT.DefaultView.RowFilter = "";
        }
        #endregion

        /// <summary>
        /// Replacing the table, not editing its rows, is what notifies the view of a new journal.
        /// </summary>
        public DataTable DT
        {
            get { return dt; }
            set
            {
                dt = value;
                OnPropertyChanged("DT");
            }
        }

        public string Statusbar
        {
            get { return statusbar; }
            set
            {
                statusbar = value;
                OnPropertyChanged("Statusbar");
            }
        }

        public string Part
        {
            get { return part; }
            set
            {
                part = value;
                OnPropertyChanged("Part");
            }
        }

        public string Zone
        {
            get { return zone; }
            set
            {
                zone = value;
                OnPropertyChanged("Zone");
            }
        }

        public string User
        {
            get { return user; }
            set
            {
                user = value;
                OnPropertyChanged("User");
            }
        }

        public string Modul
        {
            get { return modul; }
            set
            {
                modul = value;
                OnPropertyChanged("Modul");
            }
        }

        // Проверка часового пояса прибора. Возвращает часовой пояс или null в случае ошибки                
        private Nullable<decimal> GetUTC(byte[] data)
        {
            // The header's upper nibble must mark a response, its lower bits masked by all_groups
            // must be the log group, and the command must be the time-zone request. Any other
            // reply returns null, and the callers then stop without reading.
            if ((Conf.Header.group_typepack >> 4) == (byte)CGroupTypePack.response_grt)
            {
                if ((ControlGroups)(Conf.Header.group_typepack & (byte)ControlGroups.all_groups) == ControlGroups.log_gr)
                {
                    if ((CLogComm)Conf.Header.command == CLogComm.com_get_time_zone)
                    {
                        // Empty data returns 0 rather than null, so reading continues with no time
                        // shift.
                        if (data.Length == 0)
                        {
                            Statusbar = "Нет данных. Некорректный часовой пояс.";
                            return 0;
                        }
                        // data[0] is a signed count of quarter hours. Example: 0xF4 is -12, giving
                        // -3 hours, and 13 gives 3.25. Values outside -12 to 14 hours are replaced
                        // by 0 after a warning dialog.
                        decimal delta = (sbyte)data[0];
                        delta /= 4;
                        if ((delta < -12) || (delta > 14))
                        {
                            delta = 0;
                            Statusbar = "В приборе задан некорректный часовой пояс";
                            new DialogMessage("В приборе задан некорректный часовой пояс").ShowDialog();
                        }
                        return delta;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The steps run in order: time zone, then open, then read the last records, then build the
        /// table. Each proto call runs through Task.Factory.StartNew. After each await the method
        /// continues in the caller's context, so GetUTC's dialog and GetJrn touch the bound
        /// properties from there.
        /// </summary>
        private async void ReadLastJournal()
        {
            var JType = (CLogType)VJType;
            decimal? shiftUTC = 0;
            var UTCIsCorrect = await System.Threading.Tasks.Task.Factory.StartNew(proto.JournalGetTimeZone);

            if (UTCIsCorrect)
            {
                shiftUTC = GetUTC(Conf.data);
                if (!shiftUTC.HasValue) return;

                // A fresh array of nulls, so records from an earlier read cannot mix into the new
                // table.
                Conf.JRecord = new FullRecordJournal[Model.CurrentDevice.MaxJournals];
                bool isOpen = await System.Threading.Tasks.Task.Factory.StartNew(() => proto.JournalOpen(JType));
                if (isOpen)
                {
                    ushort offset;
                    // The read runs only if the reply to open is a log-group open response. If it
                    // is not, GetJrn still runs below and shows whatever JRecord holds.
                    if ((Conf.Header.group_typepack >> 4) == (byte)CGroupTypePack.response_grt)
                    {
                        ControlGroups ctrl_group = (ControlGroups)(Conf.Header.group_typepack & (byte)ControlGroups.all_groups);
                        if (ctrl_group == ControlGroups.log_gr)
                        {
                            CLogComm log_command = (CLogComm)Conf.Header.command;
                            switch (log_command)
                            {
                                case CLogComm.com_rd_log_open:
                                    // The reply to open starts with a 16-bit count or last index.
                                    // The offset counts records back from the end, so at most the
                                    // last 100 are read. Example: 350 gives an offset of 100.
                                    ushort lastIndex = BitConverter.ToUInt16(Conf.data, 0);
                                    offset = 0;
                                    if (lastIndex <= 100) offset = lastIndex;
                                    else offset = 100;
                                    // The returned value is not checked. GetJrn shows the records
                                    // that were stored in JRecord.
                                    await System.Threading.Tasks.Task.Factory.StartNew(() => proto.JourmalReadLast(JType, offset));
                                    break;
                            }
                        }
                    }

                    try
                    {
                        // shiftUTC has a value here, since a null returned earlier.
                        GetJrn((decimal)shiftUTC); // Отображение заполненного журнала
                    }
                    catch (Exception e)
                    {
                        Log.Err(e);
                    }
                }
            }
        }

        /// <summary>
        /// Both dialogs must return true, and false or null at either step cancels. JRecord is
        /// emptied whatever JournalClear returns, and a successful clear rebuilds the table from
        /// that all-null array, which gives an empty table.
        /// </summary>
        private async void ClearJournal()
        {
            var JType = (CLogType)VJType;

            var dialog = new DialogMessage("Внимание", "Будет очищен текущий журнал. Продолжить?");
            bool? dialogIsOK = dialog.ShowDialog();
            if (dialogIsOK == true)
            {
                var dialog2 = new DialogMessage("Внимание", "Вы действительно хотите очистить журнал сообщений?");
                bool? dialog2IsOK = dialog2.ShowDialog();
                if (dialog2IsOK == true)
                {
                    bool isClear = await System.Threading.Tasks.Task.Factory.StartNew(() => proto.JournalClear(JType));
                    Conf.JRecord = new FullRecordJournal[Model.CurrentDevice.MaxJournals];
                    if (isClear)
                    {
                        try
                        {
                            GetJrn();
                        }
                        catch (Exception e)
                        {
                            Log.Err(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as ReadLastJournal but passes the full record count from the
        /// open reply instead of a capped offset.
        /// </summary>
        private async void ReadEntireJournal()
        {
            var JType = (CLogType)VJType;
            decimal? shiftUTC = 0;
            var UTCIsCorrect = await System.Threading.Tasks.Task.Factory.StartNew(() => proto.JournalGetTimeZone());
            if (UTCIsCorrect)
            {
                shiftUTC = GetUTC(Conf.data);
                if (!shiftUTC.HasValue) return;

                Conf.JRecord = new FullRecordJournal[Model.CurrentDevice.MaxJournals];
                bool isOpen = await System.Threading.Tasks.Task.Factory.StartNew(() => proto.JournalOpen(JType));
                if (isOpen)
                {
                    if ((Conf.Header.group_typepack >> 4) == (byte)CGroupTypePack.response_grt)
                    {
                        ControlGroups ctrl_group = (ControlGroups)(Conf.Header.group_typepack & (byte)ControlGroups.all_groups);
                        if (ctrl_group == ControlGroups.log_gr)
                        {
                            CLogComm log_command = (CLogComm)Conf.Header.command;
                            switch (log_command)
                            {
                                case CLogComm.com_rd_log_open:
                                    // BitConverter uses the machine's byte order. On little-endian
                                    // hardware the bytes 0x2C 0x01 give 300.
                                    ushort numberRecords = BitConverter.ToUInt16(Conf.data, 0);
                                    await System.Threading.Tasks.Task.Factory.StartNew(() => proto.JourmalReadAll(JType, numberRecords));
                                    break;
                            }
                        }
                    }

                    try
                    {
                        GetJrn((decimal)shiftUTC); // Отображение заполненного журнала
                    }
                    catch (Exception e)
                    {
                        Log.Err(e);
                    }
                }
            }
        }

        /// <summary>
        /// Сохранение журнала в excel. Используется асинхронность
        /// </summary>
        private void SaveJournalToExcel()
        {
            // Checks the COM registration by ProgID before any interop object is created. If Excel
            // is not registered, it reports that and returns.
            Type officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
            {
                new DialogMessage("Microsoft Excel не установлен").ShowDialog();
                Statusbar = "Microsoft Excel не установлен";
                return;
            }
            // Counts rows of the filtered view, so a filter that hides everything also stops the
            // export.
            if (DT.DefaultView.ToTable().Rows.Count == 0)
            {
                Statusbar = "Нечего экспортировать, нет записей.";
                return;
            }

            // A new worker is created for each export with its handlers attached. Statusbar is set
            // after the start call, and RunWorkerCompleted later sets it to "Готово".
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += Worker_DoWork;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            worker.RunWorkerAsync();
            Statusbar = "Идет экспортирование таблицы...";
        }

        /// <summary>
        /// Runs on the worker thread and writes the currently filtered rows. Row 1 holds the
        /// headers, so view row i goes to sheet row i+2, with view row 0 on sheet row 2. The
        /// workbook is shown only after the data and column widths are written and is left open for
        /// the user.
        /// </summary>
        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Microsoft.Office.Interop.Excel.Application application = new Microsoft.Office.Interop.Excel.Application();
            application.Visible = false;
            Microsoft.Office.Interop.Excel.Workbook workbook = application.Workbooks.Add(System.Reflection.Missing.Value);
            // Записываем заголовок для столбцов
            application.Cells[1, 1] = "Дата / Время";
            application.Cells[1, 2] = "Сигнал";
            // Записываем саму таблицу
            for (int i = 0; i < DT.DefaultView.ToTable().Rows.Count; i++)
            {
                application.Cells[i + 1 + 1, 1] = DT.DefaultView.ToTable().Rows[i].Field<DateTime>("Date");
                application.Cells[i + 1 + 1, 2] = DT.DefaultView.ToTable().Rows[i].Field<string>("Signal");
            }
            // Авторасширение столбцов
            application.Columns.AutoFit();
            application.Visible = true;
        }

        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in Worker_DoWork arrives here as e.Error. It is logged and
            // shown, and the status still ends as "Готово".
            if (e.Error != null)
            {
                Log.Err(e.Error);
                MessageBox.Show(e.Error.Message);
            }
            Statusbar = "Готово";
        }

        private void CancelAsyncOperation()
        {
            // Only sets the flag on proto. How and when a running transfer stops is up to
            // Protocol.
            proto.cancelAsync = true;
        }
        #region Обработчики событий

        /// <summary>
        /// Handler for proto.Statusbar. It copies the text to the bound Statusbar property.
        /// </summary>
        private void UpdateStatus(string param)
        {
            Statusbar = param;
        }

        /// <summary>
        /// Handler for proto.Progressbar. It copies the value to the bound Progressbar property.
        /// </summary>
        private void UpdateProgress(int param)
        {
            Progressbar = param;
        }

        private void StartAsync()
        {
            CancelAsync = true;
        }

        private void EndAsync()
        {
            CancelAsync = false;
        }
        #endregion

        #region Сеттеры
        /// <summary>
        /// Index of the selected journal type. Each command casts it to CLogType when it runs, so a
        /// change affects only later commands.
        /// </summary>
        public int VJType
        {
            get { return vJType; }
            set
            {
                vJType = value;
                OnPropertyChanged("VJType");
            }
        }

        public bool CancelAsync
        {
            get { return cancelAsync; }
            set
            {
                cancelAsync = value;
                OnPropertyChanged("CancelAsync");
            }
        }

        public int Progressbar
        {
            get
            {
                return progressbar;
            }
            set
            {
                progressbar = value;
                OnPropertyChanged("Progressbar");
            }
        }

        public DateTime? FromDate
        {
            get
            {
                return fromDate;
            }
            set
            {
                fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }

        public DateTime? ToDate
        {
            get
            {
                return toDate;
            }
            set
            {
                toDate = value;
                OnPropertyChanged("ToDate");
            }
        }

        public int CategoryInd
        {
            get
            {
                return categoryInd;
            }
            set
            {
                categoryInd = value;
                OnPropertyChanged("CategoryInd");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> CategoryItems
        {
            get
            {
                return categoryItems;
            }
            set
            {
                categoryItems = value;
                OnPropertyChanged("CategoryItems");
            }
        }
        #endregion

        /// <summary>
        /// Connects proto's status, progress, start and finish events before any command can run.
        /// FilterJournal casts the selected index straight to SignalGroup, so the order of
        /// CategoryItems must match the enum's numeric values.
        /// </summary>
        public JournalsViewModel()
        {
            proto.Statusbar += UpdateStatus;
            proto.Progressbar += UpdateProgress;
            proto.AsyncStart += StartAsync;
            proto.AsyncFinish += EndAsync;

            CategoryItems = EnumHelper.StringsFromEnum<SignalGroup>();
        }
    }
}
