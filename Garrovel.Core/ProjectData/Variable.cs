/*
 * Holds one parameter's drive value and the user's setting, and converts between raw register
 * values and the text the user sees: ConvertToShowValue formats by the parameter's ShowType, and
 * ConvertFromShowValue parses back. String types keep their text in StringValue and
 * SettingStringValue instead of the doubles. Setters raise PropertyChanged only on a real change,
 * and a change to Value or StringValue recomputes ShowValue; the setting values are never shown
 * through ShowValue.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// A parameter of one module with the drive's value (raw, as the register holds it) and the
    /// setting the user edits.
    /// </summary>
    public class Variable : INotifyPropertyChanged
    {
        private double _value;
        private string _stringValue;
        private string _showValue;
        private double _settingValue;
        private string _settingStringValue;
        private string _settingValueText;
        private bool _isChecked;

        public Variable(Parameter parameter)
        {
            this.Parameter = parameter;
            // A default that is missing or not a number, such as a string type's text, gives 0.
            this.Value = double.TryParse(parameter.DefaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
            if (this.IsString) this.StringValue = parameter.DefaultValue ?? string.Empty;
            // This line is needed even after the Value line: with a default of 0 the field is
            // already 0, SetField sees no change, and ShowValue would stay null.
            this.ShowValue = this.ShowValueConvert(false);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Parameter Parameter { get; }
        public uint Address => this.Parameter.Address;
        public string Unit => this.Parameter.Unit;
        public string Minimum => this.Parameter.Minimum;
        public string Maximum => this.Parameter.Maximum;
        public string DefaultValue => this.Parameter.DefaultValue;
        public int Precision => this.Parameter.Precision;
        public bool IsString => this.Parameter.DataType == DataType.String || this.Parameter.DataType == DataType.LString || this.Parameter.DataType == DataType.HOST_STRING;

        /// <summary>
        /// Set once the program has written the variable to the drive.
        /// </summary>
        public bool IsModified { get; set; }

        public double Value
        {
            get => _value;
            // Only a changed value refreshes ShowValue, and writing the same value raises nothing.
            set { if (SetField(ref _value, value)) this.ShowValue = this.ShowValueConvert(false); }
        }

        public string StringValue
        {
            get => _stringValue;
            set { if (SetField(ref _stringValue, value)) this.ShowValue = this.ShowValueConvert(false); }
        }

        public string ShowValue { get => _showValue; set => SetField(ref _showValue, value); }
        public double SettingValue { get => _settingValue; set => SetField(ref _settingValue, value); }
        public string SettingStringValue { get => _settingStringValue; set => SetField(ref _settingStringValue, value); }
        public string SettingValueText { get => _settingValueText; set => SetField(ref _settingValueText, value); }
        public bool IsChecked { get => _isChecked; set => SetField(ref _isChecked, value); }

        /// <summary>
        /// The value as shown: the setting when isSetting is true, else the drive's value.
        /// </summary>
        public string ShowValueConvert(bool isSetting = false)
        {
            if (this.IsString) return isSetting ? this.SettingStringValue : this.StringValue;
            return ConvertToShowValue(this.Parameter, isSetting ? this.SettingValue : this.Value);
        }

        /// <summary>
        /// Takes the setting from the edited SettingValueText; false when the text is no value of
        /// the parameter.
        /// </summary>
        public bool TakeSettingText()
        {
            if (this.IsString)
            {
                this.SettingStringValue = this.SettingValueText;
                return true;
            }
            var value = this.ConvertFromShowValue(this.SettingValueText);
            // NaN is the only failure signal, so the old setting stays when the text does not
            // parse.
            if (double.IsNaN(value)) return false;
            this.SettingValue = value;
            return true;
        }

        /// <summary>
        /// Turns a shown value back into the raw value; NaN when the text is no value of the
        /// parameter.
        /// </summary>
        private double ConvertFromShowValue(string text)
        {
            var parameter = this.Parameter;
            text = text?.Trim() ?? string.Empty;
            switch (parameter.ShowType)
            {
                case ShowType.Hex:
                    // Only a lowercase "0x" is removed, since HexNumber parsing takes bare digits:
                    // "0x1A" gives 26.
                    return uint.TryParse(text.Replace("0x", string.Empty), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hex) ? hex : double.NaN;
                case ShowType.Selection:
                    // The text may be an option's label or its value: with "0:Off;1:On", both "On"
                    // and "1" give 1. When nothing matches, the result is the default tuple, whose
                    // null Value gives NaN.
                    var option = Options(parameter).FirstOrDefault(o => o.Text == text || o.Value == text);
                    return option.Value != null && double.TryParse(option.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var selected) ? selected : double.NaN;
                default:
                    // Scales the shown number up to the raw value: precision 2 turns "12.345" into
                    // 1234.5, which Math.Round, rounding halves to even, makes 1234.
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? Math.Round(number * Math.Pow(10, parameter.Precision)) : double.NaN;
            }
        }

        public static string ConvertToShowValue(Parameter parameter, double value)
        {
            switch (parameter.ShowType)
            {
                case ShowType.Hex:
                    // X4 pads to at least four digits, so 26 shows as "0x001A".
                    return "0x" + ((uint)value).ToString("X4");
                case ShowType.Selection:
                    var key = value.ToString(CultureInfo.InvariantCulture);
                    // Options are matched by the value's invariant text, so 1.0 looks for "1".
                    // With no match, the raw number itself is shown.
                    return Options(parameter).FirstOrDefault(o => o.Value == key).Text ?? key;
                case ShowType.Password:
                    return "******";
                default:
                    return UtilHelper.ConvertMinMaxToDecimal(parameter.Precision, value);
            }
        }

        private static (string Value, string Text)[] Options(Parameter parameter)
        {
            // Splits "0:Off;1:On" into (0, Off) and (1, On). An entry without a colon uses the
            // same text for both, and an entry with more colons keeps only its first two pieces.
            return (parameter.Option ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(o => o.Split(':')).Select(o => (o[0], o.Length > 1 ? o[1] : o[0])).ToArray();
        }

        private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equals handles null strings. Returning false on no change lets the Value and
            // StringValue setters skip recomputing ShowValue.
            if (Equals(field, value)) return false;
            field = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
