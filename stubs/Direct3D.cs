// Stand-in for Managed DirectX 9's Direct3D, a renderer that is not rebuilt here. Only the members
// the game calls are present. The device draws with plain System.Drawing on a back buffer, and
// Present copies that into the window. Render states and the vertex format are only kept.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum SwapEffect { Discard }

    /// <summary>
    /// Pixel formats are only handed from the display mode to the device, so none is named.
    /// </summary>
    public enum Format { }

    public enum DeviceType { Hardware }

    public enum CreateFlags { HardwareVertexProcessing }

    public enum Cull { None }

    public enum Blend { SourceAlpha, InvSourceAlpha }

    public enum ClearFlags { Target }

    public enum SpriteFlags { AlphaBlend }

    public enum PrimitiveType { TriangleList, TriangleFan, LineStrip }

    [Flags]
    public enum DrawTextFormat { Center = 1, NoClip = 2 }

    public enum VertexFormats { }

    public struct DisplayMode
    {
        public Format Format;
    }

    public class AdapterInformation
    {
        public DisplayMode CurrentDisplayMode;
    }

    public static class Manager
    {
        public static readonly AdapterInformation[] Adapters = { new AdapterInformation() };

        /// <summary>
        /// The display's format is always accepted for a hardware device, so the game takes its
        /// full-screen path, which here is a window of the back buffer's size.
        /// </summary>
        public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat, Format backBufferFormat, bool windowed)
        {
            return true;
        }
    }

    public class PresentParameters
    {
        public SwapEffect SwapEffect;
        public bool Windowed;
        public Format BackBufferFormat;
        public int BackBufferCount;
        public int BackBufferWidth;
        public int BackBufferHeight;
    }

    public class RenderStates
    {
        public Cull CullMode;
        public bool AlphaBlendEnable;
        public Blend SourceBlend;
        public Blend DestinationBlend;
    }

    public class Device
    {
        private readonly Control window;
        internal readonly Bitmap backBuffer;
        internal readonly Graphics graphics;

        public readonly RenderStates RenderState = new RenderStates();
        public VertexFormats VertexFormat;

        /// <summary>
        /// A full-screen device sizes the window to its back buffer; a windowed one takes the
        /// window's client size.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
        {
            window = renderWindow;
            if (!presentationParameters.Windowed)
            {
                window.ClientSize = new Size(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
            }
            backBuffer = new Bitmap(window.ClientSize.Width, window.ClientSize.Height);
            graphics = Graphics.FromImage(backBuffer);
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            graphics.Clear(color);
        }

        public void BeginScene()
        {
        }

        public void EndScene()
        {
        }

        public void Present()
        {
            using (Graphics screen = window.CreateGraphics())
            {
                screen.DrawImageUnscaled(backBuffer, 0, 0);
            }
        }

        /// <summary>
        /// Triangles are filled in the colour of their last vertex, alpha included, and a line
        /// strip is drawn segment by segment in the colour of each segment's first vertex.
        /// </summary>
        public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData)
        {
            CustomVertex.TransformedColored[] v = (CustomVertex.TransformedColored[])vertexStreamZeroData;
            for (int i = 0; i < primitiveCount; i++)
            {
                switch (primitiveType)
                {
                    case PrimitiveType.TriangleList:
                        FillTriangle(v[3 * i], v[3 * i + 1], v[3 * i + 2]);
                        break;
                    case PrimitiveType.TriangleFan:
                        FillTriangle(v[0], v[i + 1], v[i + 2]);
                        break;
                    case PrimitiveType.LineStrip:
                        using (Pen pen = new Pen(Color.FromArgb(v[i].color)))
                        {
                            graphics.DrawLine(pen, v[i].X, v[i].Y, v[i + 1].X, v[i + 1].Y);
                        }
                        break;
                }
            }
        }

        private void FillTriangle(CustomVertex.TransformedColored a, CustomVertex.TransformedColored b, CustomVertex.TransformedColored c)
        {
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(c.color)))
            {
                graphics.FillPolygon(brush, new PointF[] { new PointF(a.X, a.Y), new PointF(b.X, b.Y), new PointF(c.X, c.Y) });
            }
        }
    }

    public static class CustomVertex
    {
        public struct TransformedColored
        {
            public const VertexFormats Format = 0;

            public float X;
            public float Y;
            public float Z;
            public float Rhw;
            internal int color;

            public TransformedColored(Vector4 position, int color) : this(position.X, position.Y, position.Z, position.W, color)
            {
            }

            public TransformedColored(float x, float y, float z, float rhw, int color)
            {
                X = x;
                Y = y;
                Z = z;
                Rhw = rhw;
                this.color = color;
            }
        }
    }

    public struct SurfaceDescription
    {
        public int Width;
        public int Height;
    }

    public class Surface : IDisposable
    {
        public readonly SurfaceDescription Description;

        internal Surface(SurfaceDescription description)
        {
            Description = description;
        }

        public void Dispose()
        {
        }
    }

    public class Texture
    {
        internal readonly Bitmap image;

        internal Texture(Bitmap image)
        {
            this.image = image;
        }

        public Surface GetSurfaceLevel(int level)
        {
            return new Surface(new SurfaceDescription { Width = image.Width, Height = image.Height });
        }
    }

    public static class TextureLoader
    {
        /// <summary>
        /// Reads an uncompressed true-colour TGA, or any image System.Drawing opens, such as BMP.
        /// A missing file throws FileNotFoundException with its name.
        /// </summary>
        public static Texture FromFile(Device device, string srcFile)
        {
            byte[] data = File.ReadAllBytes(srcFile);
            if (!srcFile.EndsWith(".tga", StringComparison.OrdinalIgnoreCase))
            {
                return new Texture(new Bitmap(new MemoryStream(data)));
            }

            // TGA header: id length at 0, size at 12 and 14, bits per pixel at 16, and bit 5 of
            // byte 17 set when the first row is the top one. Pixels are stored as BGR or BGRA.
            int width = data[12] | data[13] << 8;
            int height = data[14] | data[15] << 8;
            int bytes = data[16] / 8;
            bool topDown = (data[17] & 0x20) != 0;
            int p = 18 + data[0];
            int[] pixels = new int[width * height];
            for (int i = 0; i < pixels.Length; i++, p += bytes)
            {
                int y = topDown ? i / width : height - 1 - i / width;
                int alpha = bytes == 4 ? data[p + 3] : 255;
                pixels[y * width + i % width] = alpha << 24 | data[p + 2] << 16 | data[p + 1] << 8 | data[p];
            }

            Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData bits = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixels, 0, bits.Scan0, pixels.Length);
            image.UnlockBits(bits);
            return new Texture(image);
        }
    }

    public class Sprite
    {
        private readonly Device device;

        public Sprite(Device device)
        {
            this.device = device;
        }

        public void Begin(SpriteFlags flags)
        {
        }

        /// <summary>
        /// Draws the source rectangle of the texture, unscaled, with its center point at the
        /// position. The game always passes white, so no tint is applied.
        /// </summary>
        public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color)
        {
            RectangleF target = new RectangleF(position.X - center.X, position.Y - center.Y, srcRectangle.Width, srcRectangle.Height);
            device.graphics.DrawImage(srcTexture.image, target, srcRectangle, GraphicsUnit.Pixel);
        }

        public void End()
        {
        }
    }

    public class Font
    {
        private readonly Device device;
        private readonly System.Drawing.Font font;

        public Font(Device device, System.Drawing.Font font)
        {
            this.device = device;
            this.font = font;
        }

        /// <summary>
        /// Draws the text in the rectangle, centred across it when Center is asked for. Lines break
        /// only where the text has a line break.
        /// </summary>
        public void DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            using (StringFormat layout = new StringFormat(StringFormatFlags.NoWrap))
            using (SolidBrush brush = new SolidBrush(color))
            {
                if ((format & DrawTextFormat.Center) != 0)
                {
                    layout.Alignment = StringAlignment.Center;
                }
                if ((format & DrawTextFormat.NoClip) != 0)
                {
                    layout.FormatFlags |= StringFormatFlags.NoClip;
                }
                device.graphics.DrawString(text, font, brush, rect, layout);
            }
        }
    }
}
