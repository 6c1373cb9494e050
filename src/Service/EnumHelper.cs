using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Fiber.Model;

namespace Fiber.Service
{
    /// <summary>
    /// Texts of enum values from their [Description] and the way back, for the lists the views show.
    /// </summary>
    public static class EnumHelper
    {
        public static string Description(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null) return value.ToString();
            var attr = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr == null ? value.ToString() : attr.Description;
        }

        /// <summary>
        /// The description when the list offers it, else the list's first item.
        /// </summary>
        public static string Description(this Enum value, IList<string> items)
        {
            string description = Description(value);
            if (items == null || items.Count == 0 || items.Contains(description)) return description;
            return items[0];
        }

        public static string GetDescription(this Enum value)
        {
            return Description(value);
        }

        /// <summary>
        /// The value whose description (or name) is the given text; default(T) when none is.
        /// </summary>
        public static T GetItemFromDescription<T>(this string description)
        {
            foreach (Enum item in Enum.GetValues(typeof(T)))
                if (Description(item) == description) return (T)(object)item;
            foreach (Enum item in Enum.GetValues(typeof(T)))
                if (item.ToString() == description) return (T)(object)item;
            return default(T);
        }

        public static int GetValueFromDescription<T>(this string description)
        {
            return Convert.ToInt32(GetItemFromDescription<T>(description));
        }

        /// <summary>
        /// Descriptions of all values of T, or of the values from range[0] to range[1].
        /// </summary>
        public static ObservableCollection<string> StringsFromEnum<T>(params T[] range)
        {
            IEnumerable<Enum> values = Enum.GetValues(typeof(T)).Cast<Enum>();
            if (range.Length == 2)
            {
                long from = Convert.ToInt64(range[0]), to = Convert.ToInt64(range[1]);
                values = values.Where(v => Convert.ToInt64(v) >= from && Convert.ToInt64(v) <= to);
            }
            return new ObservableCollection<string>(values.Select(Description));
        }

        /// <summary>
        /// Descriptions of all values of the enum that the given value belongs to.
        /// </summary>
        public static ObservableCollection<string> StringsFromEnum(Enum value)
        {
            return new ObservableCollection<string>(Enum.GetValues(value.GetType()).Cast<Enum>().Select(Description));
        }

        /// <summary>
        /// Descriptions of the given values only, in the given order.
        /// </summary>
        public static ObservableCollection<string> StringsFromEnumPick<T>(params T[] items)
        {
            return new ObservableCollection<string>(items.Cast<Enum>().Select(Description));
        }

        public static ObservableCollection<PresetItem> PresetsFromEnum<T>()
        {
            return new ObservableCollection<PresetItem>(Enum.GetValues(typeof(T)).Cast<Enum>()
                .Select(v => new PresetItem { TitleInd = Convert.ToInt32(v).ToString(), Name = Description(v) }));
        }

        /// <summary>
        /// The [AmbientValue] flag of the value; false when it has none.
        /// </summary>
        public static bool Ambient(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null) return false;
            var attr = (AmbientValueAttribute)Attribute.GetCustomAttribute(field, typeof(AmbientValueAttribute));
            return attr != null && attr.Value is bool b && b;
        }

        /// <summary>
        /// The two access lists number the same rights differently: convert by name.
        /// </summary>
        public static LevelAccessView LevelAccessToLevelAccessView(LevelAccess access)
        {
            return Enum.TryParse(access.ToString(), out LevelAccessView view) ? view : LevelAccessView.User;
        }

        public static LevelAccess LevelAccessViewToLevelAccess(LevelAccessView view)
        {
            return Enum.TryParse(view.ToString(), out LevelAccess access) ? access : LevelAccess.No;
        }

        public static void SetComboFromEnum<T>(ComboBox combo)
        {
            combo.ItemsSource = StringsFromEnum<T>();
        }

        /// <summary>
        /// As SetComboFromEnum, and the user can only pick an item, not type one.
        /// </summary>
        public static void SetComboFromEnumStrict<T>(ComboBox combo)
        {
            SetComboFromEnum<T>(combo);
            combo.IsEditable = false;
        }
    }
}
