// 替代品（stand-in）：外部 ColorDialog 元件（無法取得）的小型可用替代：輸入顏色（#AARRGGBB）與線寬的對話框。
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ColorDialog
{
    public class SmallColorDialog : Window
    {
        private readonly TextBox m_objColorText = new TextBox();
        private readonly TextBox m_objThicknessText = new TextBox();
        private readonly TextBlock m_objThicknessLabel = new TextBlock();
        private readonly Button m_objDetermineButton = new Button() { IsDefault = true, Margin = new Thickness(4) };
        private readonly Button m_objCancelButton = new Button() { IsCancel = true, Margin = new Thickness(4) };

        public Color SelectedColor { get; private set; }
        public int SelectedThickness { get; private set; }

        public SmallColorDialog(Color objColor, int iThickness)
        {
            SelectedColor = objColor;
            SelectedThickness = iThickness;
            m_objColorText.Text = objColor.ToString();
            m_objThicknessText.Text = iThickness.ToString();
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel objButtons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            objButtons.Children.Add(m_objDetermineButton);
            objButtons.Children.Add(m_objCancelButton);
            StackPanel objPanel = new StackPanel() { Margin = new Thickness(8), MinWidth = 200 };
            objPanel.Children.Add(m_objColorText);
            objPanel.Children.Add(m_objThicknessLabel);
            objPanel.Children.Add(m_objThicknessText);
            objPanel.Children.Add(objButtons);
            Content = objPanel;

            m_objDetermineButton.Click += (s, e) =>
            {
                try
                {
                    SelectedColor = (Color)ColorConverter.ConvertFromString(m_objColorText.Text);
                    SelectedThickness = int.Parse(m_objThicknessText.Text);
                    DialogResult = true;
                }
                catch
                {
                    m_objColorText.Focus();
                }
            };
        }

        public void SetLanguage(string strDetermine, string strCancel, string strTitle, string strThickness)
        {
            m_objDetermineButton.Content = strDetermine;
            m_objCancelButton.Content = strCancel;
            Title = strTitle;
            m_objThicknessLabel.Text = strThickness;
        }
    }
}
