/*
 * Works on Unity textures through their Color32 pixel arrays, which are stored row by row from the
 * bottom-left corner. GetPartOfTheColors reads a sub-rectangle and AddPixelsToTexture writes one
 * back into a new texture, which is how the text renderer stamps glyphs. The other helpers scale
 * by nearest neighbour, box-blur, mirror, blend colours, fill a new square texture and save a
 * texture as PNG. Several of them take only the width and treat the texture as square.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TextureHelpers : MonoBehaviour
{
    /// <summary>
    /// Nearest-neighbour resampling: each new pixel reads the source pixel at its position times
    /// the size ratio, truncated. Scaling 4x4 to 2x2 gives ratio 2, so new pixel (1, 1) reads
    /// source row 2, column 2, which is index 10.
    /// </summary>
    public static Color32[] ScaleColors(Color32[] c, int width, int height, int newWidth, int newHeight) 
    {
        Color32[] newColor = new Color32[newWidth * newHeight];
        float rx = (float)width / (float)newWidth;
        float ry = (float)height / (float)newHeight;
        for (int y = 0; y < newHeight; y++) //y,x новых пикселей
        {
            int i = (int)(ry * y) * width; //расчитанный i-ыый байт в исходной текстуре
            int nl = y * newWidth;
            for (int x = 0; x < newWidth; x++)
            {
                newColor[nl + x] = c[(int)(i + rx * x)];
            }
        }
        return newColor;
    }

    public static Texture2D ScaleTexture(Texture2D t, int newWidth, int newHeight)
    {
        // The new texture uses Unity's default format, not the source's.
        Texture2D newTexture = new Texture2D(newWidth,newHeight);
        newTexture.SetPixels32( 
            ScaleColors(t.GetPixels32(), t.width, t.height, newWidth, newHeight));
        newTexture.Apply();
        return newTexture;
    }

    public static void SaveTextureToFile(Texture2D texture, string fileName)
    {
       var bytes = texture.EncodeToPNG();
       // FileMode.Create replaces any file of that name under Application.dataPath.
       var file = File.Open(Application.dataPath+"/"+fileName,FileMode.Create);
       var binary = new BinaryWriter(file);
       binary.Write(bytes);
       file.Close();
    }

    /// <summary>
    /// Copies the rect row by row, bottom row first, with w as the source row stride; h is not
    /// read, and rect values are truncated to int. For w = 8 and rect (2, 1, 3, 2), the copied
    /// indices are 10, 11, 12, 18, 19, 20.
    /// </summary>
    public static Color32[] GetPartOfTheColors(Color32[] c,
            int w, int h,
            Rect TexturePart)
    {
        int pw = (int)TexturePart.width;
        int ph = (int)TexturePart.height;
        int offsX = (int)TexturePart.x;
        int offsY = (int)TexturePart.y;
        List<Color32> newColors = new List<Color32>();
        for(int hc = 0; hc < ph; hc++)
        {
            for(int wc = 0; wc < pw; wc++)
            {
                int ci = (hc + offsY) * w + (wc + offsX);
                newColors.Add(c[ci]);
            }
        }
        return newColors.ToArray();
    }

    public static Color32[] GetPartOfTheTextureColors(Texture2D sTexture, 
            Rect TexturePart)
    {
        Color32[] sColors = sTexture.GetPixels32(0);
        return GetPartOfTheColors(sColors, sTexture.width, sTexture.height, TexturePart);
    }

    public static Texture2D GetPartOfTheTexture(Texture2D sTexture, 
            Rect TexturePart,
            TextureFormat tf)
    {
        int pw = (int)TexturePart.width;
        int ph = (int)TexturePart.height;
        Texture2D newTexture = new Texture2D(pw, ph,tf,false);
        // With an empty rect nothing is read, and the new texture is returned unfilled.
        if(pw > 0 && ph > 0)
        {
            Color32[] newColors = GetPartOfTheTextureColors(sTexture, TexturePart);
            newTexture.SetPixels32(newColors);
            newTexture.Apply();
        }
        return newTexture;
    }

    /*
     * newPixels - пиксели подлежащие перезаписи. Это НЕ Color[] Pixels для
     * существующей текстуры. Размер массива должен соответсвовать TexturePart.
     */
    public static Texture2D AddPixelsToTexture(Texture2D sTexture, 
            Color32[] newPixels,
            Rect TexturePart,
            TextureFormat tf)
    {
        int pw = (int)TexturePart.width;
        int ph = (int)TexturePart.height;
        int offsX = (int)TexturePart.x;
        int offsY = (int)TexturePart.y;
        int width = sTexture.width;
        // Width serves as both the row stride and the height, so the texture is treated as square.
        // ci indexes a copy of sTexture's pixels, while np walks newPixels with stride pw.
        int height = width;
        Texture2D newTexture = 
            new Texture2D(width, height, tf, false);
        Color32[] pixels = sTexture.GetPixels32(0);
        for(int ht = 0; ht < ph; ht++)
        {
            for(int wt = 0; wt < pw; wt++)
            {
                int ci = (ht + offsY) * height + (wt + offsX);
                int np = ht * pw + wt;
                Color32 npixel = newPixels[np];
                pixels[ci] = npixel;
            }
        }
        newTexture.SetPixels32(pixels);
        // Skips mipmap generation and keeps the texture readable, which the next
        // AddPixelsToTexture call on it needs for GetPixels32.
        newTexture.Apply(false, false);
        return newTexture;
    }

    public static Color32 LerpColors(Color32 c1, Color32 c2, float k)
    {
        // Float differences keep their sign; a byte would wrap when a channel goes down.
        Color d12 = new Color(
                c2.r - c1.r,
                c2.g - c1.g,
                c2.b - c1.b,
                c2.a - c1.a
                );
        // For example, with c1.r = 200, c2.r = 100 and k = 0.5, the difference -100 gives 200 - 50
        // = 150, which is then cast back to a byte.
        Color32 RealColor = new Color32(
                (byte)(c1.r + d12.r * k),
                (byte)(c1.g + d12.g * k),
                (byte)(c1.b + d12.b * k),
                (byte)(c1.a + d12.a * k)
                );
        return RealColor;
    }


    /// <summary>
    /// The same straight-line blend on float channels; value is not clamped, so values outside 0 to
    /// 1 extrapolate.
    /// </summary>
    public static Color LerpColors(Color c1, Color c2, float value)
    {
        Color d12 = new Color(c2.r - c1.r, c2.g - c1.g, c2.b - c1.b, c2.a - c1.a);
        return new Color(c1.r + d12.r * value,
                c1.g + d12.g * value, 
                c1.b + d12.b * value,
                c1.a + d12.a * value);
    }

    public static Texture2D Blur(Texture2D image, int blurSize, bool BlurOnlyAlpha)
    {//boxfilter Blur
        int width = image.width;
        // Only the width is read, and it is used for both sides.
        Texture2D blurred = new Texture2D(width, width, image.format, false);
        Color32[] bluredPixels = image.GetPixels32(0);
        blurred.SetPixels32(BlurColors(bluredPixels, image.format, width, blurSize, BlurOnlyAlpha));
        blurred.Apply();
        return blurred;
    }

    /// <summary>
    /// For each start pixel, this averages the blurSize square reaching toward higher x and y,
    /// clipped at the edges, and writes that mean over the square. Starts run in ascending x, then
    /// y, so the last write to a pixel comes from the square that begins there. Each output is
    /// therefore the mean of its own forward square; in the last column, blurSize 3 averages a 1 by
    /// 3 strip.
    /// </summary>
    public static Color32[] BlurColors(Color32[] c, TextureFormat tf, int w, int blurSize, bool BlurOnlyAlpha)
    {
        Color32[] bluredImageColors = new Color32[c.Length];
        for(int ix = 0; ix < w; ix++)
        {
            for(int iy = 0; iy < w; iy++)
            {
                Vector4 rgb = new Vector4(0,0,0,0);
                //rgb меняется не только при большом количестве операций в них,
                //но и при присваивании значения нормализации. Float
                int avgCount = 0;
                for(int x = ix; x < (ix + blurSize) && x < w; x++)
                {
                    for(int y = iy; y < (iy + blurSize) && y < w; y++)
                    {
                        Color32 clm = c[y * w + x];
                        // Colour mode averages red, green and blue and outputs opaque pixels;
                        // alpha mode averages only alpha and outputs black with that alpha.
                        if(!BlurOnlyAlpha)
                        {
                            rgb.x += clm.r;
                            rgb.y += clm.g;
                            rgb.z += clm.b;
                        }
                        else
                        {
                            rgb.w += clm.a;
                        }
                        avgCount++;
                    }
                }
                float frac = avgCount;
                if(!BlurOnlyAlpha)
                {
                    rgb.x /= frac;
                    rgb.y /= frac;
                    rgb.z /= frac;
                }
                else
                {
                    rgb.w /= frac;
                }
                for(int x = ix; x < (ix + blurSize) && x < w; x++)
                {
                    for(int y = iy; y < (iy + blurSize) && y < w; y++)
                    {
                        bluredImageColors[y * w + x] = 
                            (!BlurOnlyAlpha)
                            ?
                            new Color32((byte)rgb.x, 
                                    (byte)rgb.y, 
                                    (byte)rgb.z, 
                                    (byte)255)
                            :
                            new Color32((byte)0, 
                                    (byte)0, 
                                    (byte)0, 
                                    (byte)rgb.w);
                    }
                }
            }
        }
        return bluredImageColors;
    }

    /// <summary>
    /// A positive m.x flips left to right and a positive m.y flips top to bottom, and both together
    /// turn the image by 180 degrees. With width 4, column 0 reads column 3.
    /// </summary>
    public static Color32[] MirrorColors(Color32[] c, 
            int textureWidth, int textureHeight, 
            Vector2 m)
    {
        Color32[] m_colors = new Color32[c.Length];
        if(m != Vector2.zero)
        {//m.x > 0 => взято 2 угла: правый верхний и правый нижний
            for(int pty = 0; pty < textureHeight; pty++)
            {
                for(int ptx = 0; ptx < textureWidth; ptx++)
                {
                    int pix = pty * textureWidth + ptx;
                    int mpix = 0;
                    int mptx = ptx;
                    int mpty = pty;
                    if(m.x > 0) mptx = (textureWidth - 1) - ptx;
                    if(m.y > 0) mpty = (textureHeight - 1) - pty;
                    mpix = mpty * textureWidth + mptx;
                    m_colors[pix] = c[mpix];
                }
            }
        }
        return m_colors;
    }

    
    /// <summary>
    /// Unlike the other helpers, this overwrites and returns the same texture t.
    /// </summary>
    public static Texture2D GetMirroredTexture(Texture2D t, 
            Vector2 v)
    {
        Color32[] c = t.GetPixels32(0);
        c = MirrorColors(c, t.width, t.height, v);
        t.SetPixels32(c);
        t.Apply();
        return t;
    }

    public static Texture2D InstantiateTextureColorFilled(int textureWidth, 
            TextureFormat tf,
            Color32 c)
    {
        // The last constructor argument marks the texture as linear colour space, and no mipmaps
        // are created.
        Texture2D filledTexture = new Texture2D(textureWidth, textureWidth, tf, false, true);
        int size = textureWidth * textureWidth;
        Color32[] texturePixels = new Color32[size];
        for(int t = 0; t < texturePixels.Length; t++)
        {
            texturePixels[t] = c;
        }
        filledTexture.SetPixels32(texturePixels);
        filledTexture.Apply();
        return filledTexture;
    }
}
