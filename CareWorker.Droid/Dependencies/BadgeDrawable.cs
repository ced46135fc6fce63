/*
 * Draws a number badge over a toolbar menu icon by stacking itself as the top layer of a two-layer
 * LayerDrawable. SetBadgeText builds a fresh badge each time and unwraps an earlier badge layer
 * first, so badges never pile up. SetCount decides once whether Draw paints anything.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// A count drawn in a filled circle at the top right of a toolbar icon. A count of "0" or ""
    /// draws nothing.
    /// </summary>
    public class BadgeDrawable : Drawable
    {
        readonly Paint badgePaint = new Paint();
        readonly Paint textPaint = new Paint();
        readonly Rect textRect = new Rect();
        string count = "";
        /// <summary>
        /// Set only in SetCount, so Draw returns at once for null, "" or "0".
        /// </summary>
        bool willDraw;

        public BadgeDrawable(Context context, Color backgroundColor, Color textColor)
        {
            badgePaint.Color = backgroundColor;
            badgePaint.AntiAlias = true;
            badgePaint.SetStyle(Paint.Style.Fill);

            textPaint.Color = textColor;
            textPaint.AntiAlias = true;
            textPaint.SetTypeface(Typeface.DefaultBold);
            textPaint.TextAlign = Paint.Align.Center;
        }

        /// <summary>Puts the badge on the item's icon, replacing a badge it already has.</summary>
        public static void SetBadgeText(Context context, IMenuItem item, string count, Color backgroundColor, Color textColor)
        {
            if (item == null) return;
            Drawable icon = item.Icon;
            // A two-layer icon whose top layer is a badge was built by this method, so its bottom
            // layer is the real icon; without this step each call would wrap one more layer.
            if (icon is LayerDrawable layers && layers.NumberOfLayers == 2 && layers.GetDrawable(1) is BadgeDrawable)
                icon = layers.GetDrawable(0);

            var badge = new BadgeDrawable(context, backgroundColor, textColor);
            badge.SetCount(count);
            item.SetIcon(icon == null ? (Drawable)badge : new LayerDrawable(new[] { icon, badge }));
        }

        public void SetCount(string value)
        {
            count = value ?? "";
            willDraw = count != "" && count != "0";
            InvalidateSelf();
        }

        public override void Draw(Canvas canvas)
        {
            if (!willDraw) return;
            float width = Bounds.Right - Bounds.Left;
            float height = Bounds.Bottom - Bounds.Top;
            // The radius is a quarter of the larger side, and the circle touches the top and right
            // edges: for 48 by 48 bounds the radius is 12 and the centre is (36, 12).
            float radius = Math.Max(width, height) / 4f;
            float centerX = width - radius;
            float centerY = radius;

            canvas.DrawCircle(centerX, centerY, radius, badgePaint);
            textPaint.TextSize = radius * 1.2f;
            textPaint.GetTextBounds(count, 0, count.Length, textRect);
            // The text size is 1.2 times the radius (14.4 in that example), and the baseline drops
            // by half the measured text height so the digits sit centred on the circle.
            canvas.DrawText(count, centerX, centerY + (textRect.Bottom - textRect.Top) / 2f, textPaint);
        }

        /// <summary>
        /// Alpha and colour filters are ignored; the paints keep the colours given to the
        /// constructor.
        /// </summary>
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
        public override int Opacity => (int)Format.Unknown;
    }
}
