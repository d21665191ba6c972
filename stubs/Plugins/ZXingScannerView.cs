// Stand-in for ZXing.Net.Mobile.Forms (ZXingScannerView): the camera is the host, which hands in frames; they are decoded with ZXing.Net.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>
        /// Ignored here: frames always go through ZXing.Net's reader, while the library can hand
        /// them to the platform's own scanner.
        /// </summary>
        public bool UseNativeScanning { get; set; }

        /// <summary>
        /// Delays that are never set stay 0 here, so every frame is analyzed and a code can be
        /// reported from each frame; the library's options start with nonzero delays.
        /// </summary>
        public int DelayBetweenAnalyzingFrames { get; set; }

        public int DelayBetweenContinuousScans { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions),
            typeof(ZXingScannerView), defaultValueCreator: bindable => new MobileBarcodeScanningOptions());

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        DateTime nextAnalysis;

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>How many times the camera was asked to focus.</summary>
        public int AutoFocusCount { get; private set; }

        public void AutoFocus() => AutoFocusCount++;

        /// <summary>
        /// Host hook: a frame the camera sees. While the camera scans and analyzes, at the pace the options set,
        /// a code found in it goes to ScanResultCommand.
        /// </summary>
        public void AnalyzeFrame(SKBitmap frame)
        {
            var now = DateTime.UtcNow;
            if (!IsScanning || !IsAnalyzing || now < nextAnalysis)
                return;

            nextAnalysis = now.AddMilliseconds(Options.DelayBetweenAnalyzingFrames);
            Result result;
            using (var pixels = frame.Copy(SKColorType.Bgra8888))
            {
                var reader = new BarcodeReaderGeneric { Options = { PossibleFormats = Options.PossibleFormats } };
                result = reader.Decode(new RGBLuminanceSource(pixels.Bytes, pixels.Width, pixels.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
            }
            if (result == null)
                return;

            nextAnalysis = now.AddMilliseconds(Options.DelayBetweenContinuousScans);
            if (ScanResultCommand?.CanExecute(result) == true)
                ScanResultCommand.Execute(result);
        }
    }
}
