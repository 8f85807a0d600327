/*
 * Two-way converter between an interval count plus IntervalType and a bool that is true when they
 * match the parameter string "<count> <S|M>". ConvertBack parses that string, stores the pair in
 * one reused array and raises OnIntervalChanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VolatilityTrend2Lite.Enums;

namespace VolatilityTrend2Lite.Converters
{
    internal class IntervalConverter : IMultiValueConverter
    {
        private object[] m_arrValues = null;
        public event Action<int, IntervalType> OnIntervalChanged;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string strInterval = "";
            switch ((IntervalType)values[1])
            {
                case IntervalType.Second:
                    strInterval = "S";
                    break;
                case IntervalType.Minute:
                    strInterval = "M";
                    break;
            }


            // Example: values {5, Minute} build "5 M", which matches the parameter "5 M".
            if (parameter.ToString() == string.Format("{0} {1}", values[0], strInterval))
                return true;
            else
                return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                string[] arrInit = parameter.ToString().Split(' ');
                int iValue;
                IntervalType enumInterval = IntervalType.Second;

                // The same array instance is returned on every call; a false value returns its
                // last contents, or null before any true.
                if (m_arrValues == null)
                    m_arrValues = new object[2];

                // int.Parse throws if the first part is not a number.
                iValue = int.Parse(arrInit[0]);
                m_arrValues[0] = iValue;

                // Units other than "S" or "M" keep the Second default.
                switch (arrInit[1])
                {
                    case "S":
                        enumInterval = IntervalType.Second;
                        break;
                    case "M":
                        enumInterval = IntervalType.Minute;
                        break;
                }
                m_arrValues[1] = enumInterval;
                OnIntervalChanged?.Invoke(iValue, enumInterval);
            }
            return m_arrValues;
        }
    }
}
