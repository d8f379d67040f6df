// Stand-in for FFImageLoading (Forms): CachedImage as an XF View that reports a successful load. Not the real library.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Work
{
    public enum LoadingResult { MemoryCache, DiskCache, Internet, CompiledResource, ApplicationBundle, Disk, Stream, EmbeddedResource }

    public class ImageInformation
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
        public int CurrentWidth { get; set; }
        public int CurrentHeight { get; set; }
        public string Path { get; set; }
    }
}

namespace FFImageLoading.Args
{
    public class SuccessEventArgs : EventArgs
    {
        public SuccessEventArgs(Work.ImageInformation imageInformation, Work.LoadingResult loadingResult) { ImageInformation = imageInformation; LoadingResult = loadingResult; }
        public Work.ImageInformation ImageInformation { get; }
        public Work.LoadingResult LoadingResult { get; }
    }

    public class DownloadStartedEventArgs : EventArgs
    {
        public DownloadStartedEventArgs(string url) { Url = url; }
        public string Url { get; }
    }

    public class FinishEventArgs : EventArgs { }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(CachedImage), null, propertyChanged: (b, o, n) => ((CachedImage)b).Loaded(n as ImageSource));
        public static readonly BindableProperty AspectProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create("ErrorPlaceholder", typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create("LoadingPlaceholder", typeof(ImageSource), typeof(CachedImage));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public Cache.CacheType? CacheType { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public double DownsampleWidth { get; set; }
        public double DownsampleHeight { get; set; }
        public int? FadeAnimationDuration { get; set; }
        public bool? FadeAnimationEnabled { get; set; }
        public bool? FadeAnimationForCachedImages { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        /// <summary>
        /// Always false, and Error is never raised: every non-empty source is reported as loaded,
        /// while FFImageLoading fetches the image and reports failures.
        /// </summary>
        public bool IsLoading => false;
        public event EventHandler<Args.SuccessEventArgs> Success;
        public event EventHandler<Args.ErrorEventArgs> Error;
        public event EventHandler<Args.DownloadStartedEventArgs> DownloadStarted;
        public event EventHandler<Args.FinishEventArgs> Finish;
        public event EventHandler FileWriteFinished;

        // Images are not fetched: a set source counts as loaded (100x100) right after the current work.
        void Loaded(ImageSource source)
        {
            if (source == null || source.IsEmpty) return;
            UiLoop.Post(() =>
            {
                if (source is UriImageSource u) DownloadStarted?.Invoke(this, new Args.DownloadStartedEventArgs(u.Uri?.ToString()));
                // Reports LoadingResult.Internet for every kind of source, including file and
                // stream, with no Path set.
                Success?.Invoke(this, new Args.SuccessEventArgs(new Work.ImageInformation { OriginalWidth = 100, OriginalHeight = 100, CurrentWidth = 100, CurrentHeight = 100 }, Work.LoadingResult.Internet));
                Finish?.Invoke(this, new Args.FinishEventArgs());
            });
        }
    }
}
