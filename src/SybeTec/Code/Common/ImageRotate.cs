/*
 * Holds a quarter-turn rotation and brightness, contrast and gamma settings, and applies them to
 * an image. IncRotate and the property setters wrap or clamp their input. They raise a dirty flag
 * only when the stored value really moves, and HasChanged reports and clears that flag so a caller
 * can poll it. apply rotates the image in place with RotateFlip. If any colour setting differs
 * from its default, it then redraws the image onto itself through a colour matrix and gamma.
 */
namespace SybeTec.Code.Common
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;

    public class ImageRotate
    {
        /// <summary>
        /// Number of clockwise quarter turns, kept in 0 to 3 by IncRotate.
        /// </summary>
        private int _rotation;
        /// <summary>
        /// Set by IncRotate and the property setters when a value changes; cleared only by
        /// HasChanged.
        /// </summary>
        private bool _hasChanged;
        private float _brigh;
        private float _contr;
        private float _gamma;
        /// <summary>
        /// Defaults that leave colours untouched: zero brightness offset, unit contrast and unit
        /// gamma; apply skips all colour work when the three settings match them.
        /// </summary>
        public const float DEFAULT_BRIGH = 0f;
        public const float DEFAULT_CONTR = 1f;
        public const float DEFAULT_GAMMA = 1f;

        public ImageRotate()
        {
            this._rotation = 0;
            this._brigh = DEFAULT_BRIGH;
            this._contr = DEFAULT_CONTR;
            this._gamma = DEFAULT_GAMMA;
        }

        /// <summary>
        /// Read-and-clear: a second call with no change in between returns false.
        /// </summary>
        public bool HasChanged()
        {
            bool changed = this._hasChanged;
            this._hasChanged = false;
            return changed;
        }

        public void IncRotate(int i)
        {
            int rotation = this._rotation;
            this._rotation += i;
            // Any sum above 3 becomes 0 and any below 0 becomes 3, so +1 from 3 gives 0 and -1
            // from 0 gives 3.
            if (this._rotation > 3)
            {
                this._rotation = 0;
            }
            if (this._rotation < 0)
            {
                this._rotation = 3;
            }
            // Comparing with the value before the step means a step that lands on the same
            // rotation does not mark a change.
            if (rotation != this._rotation)
            {
                this._hasChanged = true;
            }
        }

        public Image apply(Image image)
        {
            if (this._rotation == 1)
            {
                image.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            if (this._rotation == 2)
            {
                image.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
            if (this._rotation == 3)
            {
                image.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            if ((this.brigh != DEFAULT_BRIGH) || (this.contr != DEFAULT_CONTR) || (this.gamma != DEFAULT_GAMMA))
            {
                Graphics graphics = Graphics.FromImage(image);
                try
                {
                    float brightness = this._brigh;
                    float contrast = this._contr;
                    ImageAttributes imageAttr = new ImageAttributes();
                    // The diagonal scales R, G and B by contrast, and the last row adds brightness
                    // to each channel, while alpha is kept. For example, contrast 1.5 and
                    // brightness 0.1 turn a channel of 0.4 into 0.4*1.5+0.1=0.7.
                    imageAttr.SetColorMatrix(new ColorMatrix(new float[][] { new float[] { contrast, 0f, 0f, 0f, 0f }, new float[] { 0f, contrast, 0f, 0f, 0f }, new float[] { 0f, 0f, contrast, 0f, 0f }, new float[] { 0f, 0f, 0f, 1f, 0f }, new float[] { brightness, brightness, brightness, 0f, 1f } }));
                    imageAttr.SetGamma(this._gamma);
                    // Draws the image over itself through the attributes, so the adjusted pixels
                    // replace the originals.
                    graphics.DrawImage(image, new Rectangle(Point.Empty, image.Size), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr);
                    imageAttr.Dispose();
                }
                finally
                {
                    if (graphics != null)
                    {
                        graphics.Dispose();
                    }
                }
            }
            return image;
        }

        public double brigh
        {
            get
            {
                return this._brigh;
            }
            set
            {
                float old = this._brigh;
                // A value of exactly 9001.0 resets to the default instead of being clamped.
                if (value == 9001.0)
                {
                    this._brigh = DEFAULT_BRIGH;
                }
                else
                {
                    // Clamped to -0.99..0.99, so 1.5 is stored as 0.99 and -2 as -0.99.
                    this._brigh = (float) Math.Max(value, -0.99);
                    this._brigh = (float) Math.Min(this._brigh, 0.99);
                }
                if (old != this._brigh)
                {
                    this._hasChanged = true;
                }
            }
        }

        public double contr
        {
            get
            {
                return this._contr;
            }
            set
            {
                float old = this._contr;
                // The same 9001.0 reset applies here and to gamma.
                if (value == 9001.0)
                {
                    this._contr = DEFAULT_CONTR;
                }
                else
                {
                    // Clamped to 0.01..10, so 20 becomes 10 and 0 becomes 0.01.
                    this._contr = (float) Math.Max(value, 0.01);
                    this._contr = (float) Math.Min(this._contr, 10.0);
                }
                if (old != this._contr)
                {
                    this._hasChanged = true;
                }
            }
        }

        public double gamma
        {
            get
            {
                return this._gamma;
            }
            set
            {
                float old = this._gamma;
                if (value == 9001.0)
                {
                    this._gamma = DEFAULT_GAMMA;
                }
                else
                {
                    // Same 0.01..10 range as contrast, so the value later passed to SetGamma is
                    // never zero or negative.
                    this._gamma = (float) Math.Max(value, 0.01);
                    this._gamma = (float) Math.Min(this._gamma, 10.0);
                }
                if (old != this._gamma)
                {
                    this._hasChanged = true;
                }
            }
        }
    }
}
