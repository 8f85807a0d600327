/*
 * Hands out line colours in sequence from a palette and can switch between a dark-theme list and a
 * light-theme list. The constructor loads the dark list, and SetDarkColor and SetLightColor each
 * replace the whole list and restart at the first entry. GetColor returns the current entry and
 * advances. When it runs past the end, it wraps to a per-palette recycle index rather than always
 * to zero, so in the dark palette the leading entries come out only once per pass. ResetPosition
 * restarts the sequence without changing the palette.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace VolatilityTrend2Lite.Utilities
{
    class ColorManager
    {
        /// <summary>
        /// Public and mutable, so callers can alter the palette directly; if it is emptied, the
        /// next GetColor call indexes past its end and throws ArgumentOutOfRangeException.
        /// </summary>
        public List<Color> m_arrColor = new List<Color>();
        /// <summary>
        /// Index that GetColor jumps to after the last entry: 4 for the dark palette, 0 for the
        /// light one.
        /// </summary>
        private int m_iRecycleStartIndex = 0;
        /// <summary>
        /// Index of the entry the next GetColor call returns; it only grows until a wrap, a reset
        /// or a palette change.
        /// </summary>
        private int m_iCurrentIndex = 0;

        public ColorManager()
        {
            // Dark is the starting palette until SetLightColor is called.
            SetDarkColor();
        }

        /// <summary>
        /// 設定深色主題色
        /// </summary>
        public void SetDarkColor()
        {
            // Clearing first means the palette holds exactly the 42 entries below, whatever was
            // loaded before.
            m_arrColor.Clear();
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF2962FF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFF6D00"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF26C6DA"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFBC02D"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF673AB7"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFAA00FF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF4CAF50"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF00BFA5"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFF5252"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFF48FB1"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF82B1FF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFFAB40"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF00E5FF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFB388FF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFAB47BC"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF00C853"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF80CBC4"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFEF9A9A"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFF4081"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFF44336"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF9C27B0"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF7E57C2"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF448AFF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF00BCD4"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF66BB6A"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF26A69A"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFDD835"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFF9800"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFEC407A"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFE57373"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFBA68C8"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF9575CD"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF5B9CF6"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF4DD0E1"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF81C784"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF4DB6AC"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFFEE58"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFFB74D"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFF06292"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFF6D00"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF26C6DA"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFBC02D"));
            // Wrapping to 4 means that once all 42 entries are used the sequence continues from
            // the fifth entry, so the first four colours appear once per full pass.
            m_iRecycleStartIndex = 4;
            // Restart so the next line gets the first dark colour.
            m_iCurrentIndex = 0;
        }

        /// <summary>
        /// 設定淺色主題色
        /// </summary>
        public void SetLightColor()
        {
            // Replaces the palette with the 27 light-theme entries below.
            m_arrColor.Clear();
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFF0000"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFFFF00"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF00EA01"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF00FFFF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF0000F6"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFFF00FF"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFC29682"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF735244"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF627A9D"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF576C43"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF8580B1"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF67BDAA"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF62B3A2"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFCF7A2B"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF505BA6"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFC15A63"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF9C4B56"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF5E3C6C"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF9DBC40"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFE0A32E"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF383D96"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF469449"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFAF363C"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFE7C71F"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFBB5695"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FF0885A1"));
            m_arrColor.Add((Color)ColorConverter.ConvertFromString("#FFF3F3F2"));
            // The light palette wraps all the way back to its first entry.
            m_iRecycleStartIndex = 0;
            m_iCurrentIndex = 0;
        }

        /// <summary>
        /// Restarts at the first entry of the current palette; the recycle index stays as the
        /// palette set it.
        /// </summary>
        public void ResetPosition()
        {
            m_iCurrentIndex = 0;
        }

        /// <summary>
        /// Returns the entry at the current index and moves on by one. With the dark palette, calls
        /// 1 to 42 return entries 0 to 41. On call 43 the index is 42, past the last index 41, so
        /// it becomes 4; entry 4 is returned, then 5, and so on.
        /// </summary>
        public Color GetColor()
        {
            // The wrap happens on the call after the last entry was returned, not right after it.
            if (m_iCurrentIndex > m_arrColor.Count - 1)
                m_iCurrentIndex = m_iRecycleStartIndex;
            return m_arrColor[m_iCurrentIndex++];
        }
    }
}
