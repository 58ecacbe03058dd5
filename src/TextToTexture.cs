/*
 * Renders a string into a square Alpha8 texture by copying glyphs out of a font atlas laid out as
 * a 10 by 10 grid. A character's index in fontSymbols picks its cell. GetSymbolRect trims that
 * cell to the glyph's inked pixels, and GetSymbolColors cuts those pixels out of
 * Main.FontTextureColors. InstantiateTextTexture reads the per-symbol rects and colours held in
 * Main.SymbolRect and Main.SymbolColors and places the glyphs side by side at an offset chosen by
 * the anchor. For lower anchors it also trims the empty rows under the text by using
 * GetTextYCropHeight.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextToTexture : MonoBehaviour
{
    /// <summary>
    /// Alpha at or above this value counts as glyph ink, both when trimming a cell in GetSymbolRect
    /// and when finding inked rows in GetTextYCropHeight.
    /// </summary>
    public static byte cmin = 196;//Цветов поменьше для выборки области текстуры чтобы отбросить уже тени

    /// <summary>
    /// A character's index here is its atlas cell number, counted left to right from the top row.
    /// The string holds 95 characters, with '!' at 0 and the space last at 94, so 5 of the 100
    /// cells are never addressed.
    /// </summary>
    public static string fontSymbols =
            "!\"#$%&'()*+,-./" +
            "0123456789:;<=>?" +
            "@ABCDEFGHIJKLMNO" +
            "PQRSTUVWXYZ[\\]^_" +
            "`abcdefghijklmno" +
            "pqrstuvwxyz{|}~ ";

    public static int fontSideCount = 10;

    /// <summary>
    /// Linear search that returns the first index whose one-character string equals s, or -1; a
    /// string of any other length never matches.
    /// </summary>
    public static int GetSymbolNumber(string s)
    {
        int ip = -1;
        for(int i = 0; i < fontSymbols.Length; i++)
        {
            if(fontSymbols[i].ToString() == s)
            {
                ip = i;
                break;
            }
        }
        return ip;
    }

    public static Rect GetSymbolRect(int fn)
    {
        Rect symbolRect = new Rect(0,0,0,0);
        int tWidth = Main.FontTexture.width;
        int tHeight = Main.FontTexture.height;
        float relativeWidth = 1f / fontSideCount;
        float fwidth = Mathf.Floor(relativeWidth * tWidth);
        float fheight = Mathf.Floor(relativeWidth * tHeight);
        int columnNum = fn % fontSideCount;
        // Unity pixel rows count up from the bottom, so cell row 0 of the symbol table is the
        // atlas's top row. For example, fn 23 gives column 3 and row 9 - 2 = 7; on a 512-pixel
        // atlas each cell is floor(51.2) = 51 pixels, so that cell starts at (153, 357).
        int rowNum = fontSideCount -1 - (fn - columnNum)/fontSideCount;
        symbolRect = new Rect(columnNum * fwidth, rowNum * fheight, fwidth, fheight);
        if(fn != GetSymbolNumber(" "))
        {
            //Некоторые символы меньше по размеру. Сокращаем резмер области для курсора.
            Color32[] cs = 
                TextureHelpers.GetPartOfTheColors(
                Main.FontTextureColors, tWidth, tHeight, symbolRect);
            int rw = (int)symbolRect.width;
            int rh = (int)symbolRect.height;
            // Only the horizontal extent and the top of the ink are tracked; minX starts at the
            // cell width so the first inked column lowers it. The rect thus keeps its cell's
            // bottom row, and all glyphs drawn at one y line up.
            int maxX = 0;
            int minX = rw;
            int maxY = 0;
            for(int y = 0; y < rh; y++)
            {
                for(int x = 0; x < rw; x++)
                {
                    int p = y * rw + x;
                    Color32 c = cs[p];
                    if(c.a >= cmin)
                    {
                        if(x > maxX)
                        {
                            maxX = x;
                        }
                        if(x < minX)
                        {
                            minX = x;
                        }
                        if(y > maxY)
                        {
                            maxY = y;
                        }
                    }
                }
            }
            // Two pixel margin: with opaque columns 5..30, x moves by 3 and width becomes 29.
            // Height is measured up from the unchanged cell bottom.
            int margin = 2;
            symbolRect.width = maxX - minX + margin * 2;
            symbolRect.x += minX - margin;
            if(symbolRect.x < 0f)
            {
                symbolRect.x = 0;
            }
            symbolRect.height = maxY + margin * 2;
            // Clamping keeps the rect inside the atlas so GetPartOfTheColors stays within the
            // pixel array.
            if(symbolRect.x+symbolRect.width >= tWidth)
            {
                symbolRect.width = tWidth - symbolRect.x;
            }
            if(symbolRect.y+symbolRect.height >= tHeight)
            {
                symbolRect.height = tHeight - symbolRect.y;
            }
        }
        else
        {
            // The space has no ink to measure, so it keeps its cell position and becomes 0.178 of
            // a cell wide and one row tall; on a 51-pixel cell that is about 9 pixels.
            symbolRect.width *= 0.178f;
            symbolRect.height = 1f;
        }
        return symbolRect;
    }

    /// <summary>
    /// Collects every row that holds ink in any character of Text (unknown characters count as
    /// spaces), plus the highest such row. It returns that highest row minus the number of distinct
    /// inked rows: if rows 3 to 10 are inked, the result is 10 - 8 = 2. Empty text returns 0.
    /// </summary>
    public static int GetTextYCropHeight(string Text)
    {
        List<int> sizes = new List<int>();
        int stringHeight = 0; 
        for(int t = 0; t < Text.Length; t++)
        {
            int snumber = GetSymbolNumber(Text[t].ToString());
            if(snumber < 0) snumber = GetSymbolNumber(" ");
            Rect symbolRect = Main.SymbolRect[snumber];
            int rw = (int)symbolRect.width;
            int rh = (int)symbolRect.height;
            Color32[] cs = GetSymbolColors(snumber);
            for(int y = 0; y < rh; y++)
            {
                for(int x = 0; x < rw; x++)
                {
                    int p = y * rw + x;
                    Color32 c = cs[p];
                    if(c.a >= cmin)
                    {
                        if(!sizes.Contains(y))
                        {
                            sizes.Add(y);
                        }
                        if(y > stringHeight)
                        {
                            stringHeight = y;
                        }
                    }
                }
            }
        }
        return stringHeight - sizes.Count;
    }

    /// <summary>
    /// Unlike the text-building methods, this overload does not replace an unknown character with
    /// the space.
    /// </summary>
    public static Rect GetSymbolRect(string s)
    {
        int fn = GetSymbolNumber(s);
        return GetSymbolRect(fn);
    }

    /// <summary>
    /// Pixels come back bottom row first, each row (int)width long, which is the layout
    /// AddPixelsToTexture reads.
    /// </summary>
    public static Color32[] GetSymbolColors(int sn)
    {
        Rect symbolRect = Main.SymbolRect[sn];
        return TextureHelpers.GetPartOfTheColors(Main.FontTextureColors,
            Main.FontTexture.width, Main.FontTexture.height,
            symbolRect);
    }

    /// <summary>
    /// The horizontal part of the anchor picks the column value and the vertical part picks the row
    /// value; a value outside the nine anchors leaves (0, 0).
    /// </summary>
    public static Vector2 GetTextOffsetOnTexture(TextAnchor ta,
            float xLeft, float xCenter, float xRight,
            float yLower, float yMiddle, float yUpper)
    {
        Vector2 poffset = Vector2.zero;
        if(ta == TextAnchor.UpperLeft)
        {
            poffset = new Vector2(xLeft, yUpper);
        }
        else if(ta == TextAnchor.UpperCenter)
        {
            poffset = new Vector2(xCenter, yUpper);
        }
        else if(ta == TextAnchor.UpperRight)
        {
            poffset = new Vector2(xRight, yUpper);
        }
        else if(ta == TextAnchor.MiddleLeft)
        {
            poffset = new Vector2(xLeft, yMiddle);
        }
        else if(ta == TextAnchor.MiddleCenter)
        {
            poffset = new Vector2(xCenter, yMiddle);
        }
        else if(ta == TextAnchor.MiddleRight)
        {
            poffset = new Vector2(xRight, yMiddle);
        }
        else if(ta == TextAnchor.LowerLeft)
        {
            poffset = new Vector2(xLeft, yLower);
        }
        else if(ta == TextAnchor.LowerCenter)
        {
            poffset = new Vector2(xCenter, yLower);
        }
        else if(ta == TextAnchor.LowerRight)
        {
            poffset = new Vector2(xRight, yLower);
        }
        return poffset;
    }

    /// <summary>
    /// Sizes 64 to 1024 start from base textures held in Main, and any other size gets a new
    /// transparent square. AddPixelsToTexture returns a fresh texture for each glyph, so the base
    /// is not drawn on; with empty Text, though, the base itself is returned and has its modes set.
    /// </summary>
    public static Texture2D InstantiateTextTexture(string Text, int TextureSideSize, TextAnchor ta)
    {
        Texture2D tTexture = null;
        if(TextureSideSize == 64)
        {
            tTexture = Main.TextureAlpha8Base_64;
        }
        else if(TextureSideSize == 128)
        {
            tTexture = Main.TextureAlpha8Base_128;
        }
        else if(TextureSideSize == 256)
        {
            tTexture = Main.TextureAlpha8Base_256;
        }
        else if(TextureSideSize == 512)
        {
            tTexture = Main.TextureAlpha8Base_512;
        }
        else if(TextureSideSize == 1024)
        {
            tTexture = Main.TextureAlpha8Base_1024;
        }
        else
        {
            tTexture = 
                TextureHelpers.InstantiateTextureColorFilled(TextureSideSize, TextureFormat.Alpha8, new Color32(0,0,0,0));
        }
        Rect[] symbolRect = new Rect[Text.Length];
        Vector2 totalSymbolsSize = Vector2.zero;
        // The text block is as wide as all glyphs together and as tall as the tallest one; widths
        // 20 and 12 with heights 40 and 38 give (32, 40).
        for(int s = 0; s < Text.Length; s++)
        {
            int fn = GetSymbolNumber(Text[s].ToString());
            // A character the font lacks is drawn as a space.
            if(fn < 0) fn = GetSymbolNumber(" ");
            symbolRect[s] = Main.SymbolRect[fn];
            totalSymbolsSize += new Vector2(symbolRect[s].width, 0);
            if(totalSymbolsSize.y < symbolRect[s].height)
            {
                totalSymbolsSize.y = symbolRect[s].height;
            }
        }
        // The offsets assume a square texture, so the vertical middle also uses half the side.
        // With side 128 and block (32, 40): xCenter 48, xRight 96, yMiddle 44, yUpper 88.
        float xc = TextureSideSize * 0.5f;
        Vector2 lsize = totalSymbolsSize * 0.5f;
        float xLeft = 0f;
        float xCenter = xc - lsize.x;
        float xRight = TextureSideSize - totalSymbolsSize.x;
        float yLower = 0f;
        float yMiddle = xc - lsize.y;
        float yUpper = TextureSideSize - totalSymbolsSize.y;
        Vector2 poffset = GetTextOffsetOnTexture(ta,
            xLeft, xCenter, xRight, yLower, yMiddle, yUpper);
        for(int s = 0; s < Text.Length; s++)
        {
            float xFormer = 0f;
            for(int ps = 0; ps < s; ps++)
            {
                xFormer += symbolRect[ps].width;
            }

            //rint для корректной стыковки символов относительно друг друга
            Rect textureRect = new Rect((int)(poffset.x + xFormer), (int)poffset.y, 
                symbolRect[s].width, symbolRect[s].height);
            int snumber = GetSymbolNumber(Text[s].ToString());
            if(snumber < 0) snumber = GetSymbolNumber(" ");
            Color32[] cs = Main.SymbolColors[snumber];
            if(ta == TextAnchor.LowerCenter 
                || ta == TextAnchor.LowerLeft
                || ta == TextAnchor.LowerRight)
            {
                // The padding depends only on Text, so every glyph gets the same value. The glyph
                // is read from a fresh GetSymbolRect cell shifted up by padding rows, and the
                // target rect loses the same number of rows, so the empty rows under the text are
                // dropped. Because cs is stored bottom row first, AddPixelsToTexture reads only
                // its first rows; this needs the fresh rect to match the cached width.
                int padding = GetTextYCropHeight(Text) - 2;//минус 2 для промежутка в две строки снизу
                textureRect.height -= padding;
                Rect crop = GetSymbolRect(snumber);
                crop.y += padding;
                cs = TextureHelpers.GetPartOfTheColors(Main.FontTextureColors,
                    Main.FontTexture.width,
                    Main.FontTexture.height,
                    crop);
            }
            tTexture = TextureHelpers.AddPixelsToTexture(tTexture, cs, textureRect, TextureFormat.Alpha8);
        }
        // Clamp keeps sampling at one edge from pulling in pixels from the opposite edge.
        tTexture.wrapMode = TextureWrapMode.Clamp;
        tTexture.filterMode = FilterMode.Trilinear;
        return tTexture;
    }
}
