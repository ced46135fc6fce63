// Stands in for SignaturePad.Forms.SignaturePadView: a view that keeps strokes (added by a text
// screen through Draw) and renders them to a PNG or JPEG with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// A plain View with no renderer of its own, so nothing is drawn on screen and there is no
    /// caption, signature line or tappable clear label, unlike the library's SignaturePadView,
    /// which is a Grid that lays these out and takes strokes from touch.
    /// </summary>
    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);
        public static readonly BindableProperty ClearTextColorProperty =
            BindableProperty.Create(nameof(ClearTextColor), typeof(Color), typeof(SignaturePadView), Color.Default);
        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), "Clear");
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(SignaturePadView), default(Thickness));

        readonly List<Point[]> strokes = new List<Point[]>();

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public Color ClearTextColor
        {
            get => (Color)GetValue(ClearTextColorProperty);
            set => SetValue(ClearTextColorProperty, value);
        }

        public string ClearText
        {
            get => (string)GetValue(ClearTextProperty);
            set => SetValue(ClearTextProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public event EventHandler StrokeCompleted;
        public event EventHandler Cleared;

        public bool IsBlank => strokes.Count == 0;

        /// <summary>All points of all strokes; strokes are separated by Point.Zero, as in the library.</summary>
        public IEnumerable<Point> Points
        {
            // This stub has only a getter, unlike the library's Points, which can also be set to
            // replace the drawing.
            get
            {
                var all = new List<Point>();
                foreach (var stroke in strokes)
                {
                    if (all.Count > 0)
                        all.Add(Point.Zero);
                    all.AddRange(stroke);
                }
                return all;
            }
        }

        /// <summary>Adds one stroke, as a finger drawing through the points would.</summary>
        public void Draw(IEnumerable<Point> stroke)
        {
            var points = stroke?.ToArray() ?? new Point[0];
            if (points.Length == 0)
                return;
            strokes.Add(points);
            OnPropertyChanged(nameof(Points));
            OnPropertyChanged(nameof(IsBlank));
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            strokes.Clear();
            OnPropertyChanged(nameof(Points));
            OnPropertyChanged(nameof(IsBlank));
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, bool shouldCrop = true, bool keepAspectRatio = true)
            => GetImageStreamAsync(format, StrokeColor, BackgroundColor, 1f, shouldCrop, keepAspectRatio);

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor, float scale = 1f, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            // Like the library: a blank pad gives no image.
            if (IsBlank)
                return Task.FromResult<Stream>(null);
            return Task.FromResult(Render(format, strokeColor, fillColor, scale, shouldCrop));
        }

        Stream Render(SignatureImageFormat format, Color strokeColor, Color fillColor, float scale, bool shouldCrop)
        {
            float stroke = StrokeWidth > 0 ? StrokeWidth : 2f;
            var all = strokes.SelectMany(s => s).ToList();
            float left, top, width, height;
            if (shouldCrop)
            {
                float pad = stroke;
                left = (float)all.Min(p => p.X) - pad;
                top = (float)all.Min(p => p.Y) - pad;
                width = (float)all.Max(p => p.X) + pad - left;
                height = (float)all.Max(p => p.Y) + pad - top;
            }
            else
            {
                left = 0;
                top = 0;
                width = (float)(Width > 0 ? Width : Math.Max(300, all.Max(p => p.X) + stroke));
                height = (float)(Height > 0 ? Height : HeightRequest > 0 ? HeightRequest : Math.Max(200, all.Max(p => p.Y) + stroke));
            }
            int w = Math.Max(1, (int)Math.Ceiling(width * scale));
            int h = Math.Max(1, (int)Math.Ceiling(height * scale));

            var background = fillColor == Color.Default
                ? (format == SignatureImageFormat.Jpeg ? SKColors.White : SKColors.Transparent)
                : ToSk(fillColor);
            if (format == SignatureImageFormat.Jpeg && background.Alpha < 255)
                background = SKColors.White;

            using (var surface = SKSurface.Create(new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Premul)))
            {
                var canvas = surface.Canvas;
                canvas.Clear(background);
                canvas.Scale(scale);
                canvas.Translate(-left, -top);
                using (var paint = new SKPaint
                {
                    Color = strokeColor == Color.Default ? SKColors.Black : ToSk(strokeColor),
                    StrokeWidth = stroke,
                    Style = SKPaintStyle.Stroke,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeJoin = SKStrokeJoin.Round,
                    IsAntialias = true
                })
                {
                    foreach (var s in strokes)
                    {
                        using (var path = new SKPath())
                        {
                            path.MoveTo((float)s[0].X, (float)s[0].Y);
                            if (s.Length == 1)
                                path.LineTo((float)s[0].X + 0.1f, (float)s[0].Y);
                            for (int i = 1; i < s.Length; i++)
                                path.LineTo((float)s[i].X, (float)s[i].Y);
                            canvas.DrawPath(path, paint);
                        }
                    }
                }
                canvas.Flush();
                using (var image = surface.Snapshot())
                using (var data = image.Encode(format == SignatureImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 100))
                {
                    var stream = new MemoryStream();
                    data.SaveTo(stream);
                    stream.Position = 0;
                    return stream;
                }
            }
        }

        static SKColor ToSk(Color c) =>
            new SKColor((byte)(c.R * 255), (byte)(c.G * 255), (byte)(c.B * 255), (byte)(c.A * 255));
    }
}
