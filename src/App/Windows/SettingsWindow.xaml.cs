/*
 * Edits application settings stored behind AppSettings. The constructor fills the quality list
 * first and only then loads current values, because selecting a quality index needs the list in
 * place. LoadSettings copies each stored value into a control. SaveButton_Click writes the
 * controls back and closes, while Cancel closes without writing. Quality travels as a position: on
 * load the stored code is looked up in qualityCodes, and on save the combo's SelectedIndex indexes
 * that array.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;

namespace App.Windows
{
    public sealed partial class SettingsWindow : Window
    {
        /// <summary>
        /// Items for QualityCombo. Each option's number matches the code at the same position in
        /// qualityCodes, but saving reads the array, not the item.
        /// </summary>
        private readonly List<ValueHolder> qualityOptions = new List<ValueHolder>();
        /// <summary>
        /// Codes in descending order. The QualityCombo index is an index into this array, so the
        /// order must match the list built in FillQualityOptions.
        /// </summary>
        private readonly int[] qualityCodes = new int[]
        {
            120,
            116,
            112,
            80,
            74,
            64,
            32,
            16
        };

        public SettingsWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InitializeComponent();
            FillQualityOptions();
            LoadSettings();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void LoadSettings()
        {
            int bitrate = AppSettings.aaa();
            BitrateCombo.Text = bitrate.ToString();

            bool stereo = AppSettings.gl();
            StereoCheck.IsChecked = stereo;
            bool normalize = AppSettings.gm();
            NormalizeCheck.IsChecked = normalize;
            bool trimSilence = AppSettings.gn();
            TrimSilenceCheck.IsChecked = trimSilence;

            int quality = AppSettings.aae();
            // A stored code that is not in the array gives -1, which leaves the combo with no
            // selection.
            int qualityIndex = qualityCodes.ToList().IndexOf(quality);
            QualityCombo.SelectedIndex = qualityIndex;

            int channels = AppSettings.aaf();
            ChannelCombo.Text = channels.ToString();

            // Any codec other than HighQuality shows as unchecked, and any format other than
            // Secondary selects index 0.
            if (AppSettings.aac() == AudioCodec.HighQuality)
            {
                HighQualityCheck.IsChecked = true;
            }
            else
            {
                HighQualityCheck.IsChecked = false;
            }

            if (AppSettings.aad() == OutputFormat.Secondary)
            {
                FormatCombo.SelectedIndex = 1;
            }
            else
            {
                FormatCombo.SelectedIndex = 0;
            }
        }

        private void FillQualityOptions()
        {
            ValueHolder option;

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052753));
            option.SetNumber(120);
            qualityOptions.Add(option);

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052740));
            option.SetNumber(116);
            qualityOptions.Add(option);

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052773));
            option.SetNumber(112);
            qualityOptions.Add(option);

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052832));
            option.SetNumber(80);
            qualityOptions.Add(option);

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052853));
            option.SetNumber(74);
            qualityOptions.Add(option);

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052848));
            option.SetNumber(64);
            qualityOptions.Add(option);

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052891));
            option.SetNumber(32);
            qualityOptions.Add(option);

            option = new ValueHolder();
            option.SetText(Strings.jx(-1596052914));
            option.SetNumber(16);
            qualityOptions.Add(option);

            // DisplayMemberPath and SelectedValuePath are property paths resolved on each
            // ValueHolder item, for the shown text and the selected value.
            QualityCombo.ItemsSource = qualityOptions;
            QualityCombo.DisplayMemberPath = Strings.jx(-1596052909);
            QualityCombo.SelectedValuePath = Strings.jx(-1596052959);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // int.Parse throws FormatException on text that is not a whole number, which leaves
            // the remaining settings unwritten and the window open.
            AppSettings.gk(int.Parse(BitrateCombo.Text));

            // Which setting each call writes depends on the argument type as well as the name.
            // Here gk takes an int, a bool, an AudioCodec and an OutputFormat, and gl and gm each
            // take a bool and an int.
            AppSettings.gk(StereoCheck.IsChecked == true);
            AppSettings.gl(NormalizeCheck.IsChecked == true);
            AppSettings.gm(TrimSilenceCheck.IsChecked == true);

            // A SelectedIndex of -1 (nothing chosen) is outside qualityCodes and throws
            // IndexOutOfRangeException before the later settings are written.
            AppSettings.gl(qualityCodes[QualityCombo.SelectedIndex]);

            AppSettings.gm(int.Parse(ChannelCombo.Text));

            if (HighQualityCheck.IsChecked == true)
            {
                AppSettings.gk(AudioCodec.HighQuality);
            }
            else
            {
                AppSettings.gk(AudioCodec.Normal);
            }

            // If neither index 0 nor index 1 is selected, the stored format is left unchanged.
            if (FormatCombo.SelectedIndex == 0)
            {
                AppSettings.gk(OutputFormat.Primary);
            }
            else if (FormatCombo.SelectedIndex == 1)
            {
                AppSettings.gk(OutputFormat.Secondary);
            }

            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

#pragma warning restore 1591
