// Rules the game's jobs rest on: map squares, hit tests, touch steering, race spline points,
// imposter LODs, glyph layout, pixel helpers and small helpers. Expected values are worked by hand.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using Part = TouchControl.Part;

public class RuleTests
{
    /// <summary>
    /// A colour with only red and alpha set; green and blue stay 0.
    /// </summary>
    static Color32 C(int r, int a = 255)
    {
        return new Color32((byte)r, 0, 0, (byte)a);
    }

    static Color32[] Ramp(int n)
    {
        // Pixel i gets red i + 1, so a test can read back which source index landed where.
        return Enumerable.Range(0, n).Select(i => C(i + 1)).ToArray();
    }

    static int[] Reds(Color32[] c)
    {
        return c.Select(x => (int)x.r).ToArray();
    }

    [Fact]
    public void SquareNumbersAndCentresAgree()
    {
        Play.Fresh();
        // Squares are 24 units wide, 32 to a row, from -384: (12 + 384) / 24 = 16.5 gives column
        // 16 and row 16, and 16 * 32 + 16 = 528.
        Assert.Equal(528, Main.GetSquareNumber(new Vector3(12f, 0f, 12f)));
        Assert.Equal(0, Main.GetSquareNumber(new Vector3(-384f, 0f, -384f)));
        Assert.Equal(1023, Main.GetSquareNumber(new Vector3(383f, 0f, 383f)));
        // 37 = 1 * 32 + 5: column 5, row 1.
        Assert.Equal(5, Main.GetSquareXNumber(37));
        Assert.Equal(1, Main.GetSquareZNumber(37));
        // Square 528's centre is -384 + 16 * 24 + 12 = 12 on each axis.
        Assert.Equal(new Vector3(12f, 0f, 12f), Main.GetSquareCenter(528));
        Assert.Equal(37, Main.GetSquareNumber(Main.GetSquareCenter(37)));
    }

    [Fact]
    public void CarSquaresAreTheNineAroundItClampedAtTheEdge()
    {
        Play.Fresh();
        // Car 0 stands on the corner square, car 1 at the start of row 1 and car 2 in the middle.
        Main.CarSquareNumber = new List<int> { 0, 32, 528 };
        // At the corner only the square itself and its three neighbours inside the map count; 2,
        // 64 and 65 are two steps away and 31 is the far end of row 0.
        Assert.All(new[] { 0, 1, 32, 33 }, s => Assert.True(Main.IsSquareOfCar(s, 0), "square " + s));
        Assert.All(new[] { 2, 31, 64, 65 }, s => Assert.False(Main.IsSquareOfCar(s, 0), "square " + s));
        // One row up at the left edge: the left neighbour must not wrap to the row below's end.
        Assert.False(Main.IsSquareOfCar(31, 1));
        // 63 = 64 - 1 is the same wrap one row higher, at the end of row 1.
        Assert.False(Main.IsSquareOfCar(63, 1));
        // Around 528, row 16 and column 16, the eight neighbours are rows 15 to 17 and columns 15
        // to 17; 462, 526, 530 and 592 are two rows or columns away.
        Assert.All(new[] { 495, 496, 497, 527, 529, 559, 560, 561 }, s => Assert.True(Main.IsSquareOfCar(s, 2), "square " + s));
        Assert.All(new[] { 462, 526, 530, 592 }, s => Assert.False(Main.IsSquareOfCar(s, 2), "square " + s));
    }

    [Fact]
    public void ButtonHitExcludesItsEdges()
    {
        // The button spans x 0.25 to 0.75 and y 0.375 to 0.625; points on these bounds are
        // outside, (0.26, 0.624) just inside.
        Vector2 size = new Vector2(0.5f, 0.25f), centre = new Vector2(0.5f, 0.5f);
        Assert.True(Main.IsPointInButtonDimensions(centre, size, centre));
        Assert.True(Main.IsPointInButtonDimensions(new Vector2(0.26f, 0.624f), size, centre));
        Assert.False(Main.IsPointInButtonDimensions(new Vector2(0.25f, 0.5f), size, centre));
        Assert.False(Main.IsPointInButtonDimensions(new Vector2(0.75f, 0.5f), size, centre));
        Assert.False(Main.IsPointInButtonDimensions(new Vector2(0.5f, 0.375f), size, centre));
        Assert.False(Main.IsPointInButtonDimensions(new Vector2(0.5f, 0.625f), size, centre));
    }

    // Part.Count stands for no finger.
    [Theory]
    [InlineData(Part.ArrowUp, Part.Count, 0, 1)]
    [InlineData(Part.ArrowUp, Part.ArrowRight, 1, 1)]
    [InlineData(Part.ArrowLeft, Part.ArrowDown, -1, -1)]
    [InlineData(Part.Count, Part.ArrowUp, 0, 0)]
    public void TouchSteeringCombinesTwoFingers(Part first, Part second, float h, float v)
    {
        Play.Start();
        TouchControl.tEnabled = true;
        TouchControl.UpdateTouchControls();
        // A finger on no button is put at the zero vector; the others sit on their button's
        // bPosition.
        Main.TouchPosition = first == Part.Count ? Vector2.zero : TouchControl.TouchButton[(int)first].bPosition;
        Main.Touch2Position = second == Part.Count ? Vector2.zero : TouchControl.TouchButton[(int)second].bPosition;
        // Up alone gives (0, 1), up and right (1, 1), left and down (-1, -1); a second finger
        // without a first gives nothing.
        Assert.Equal(new Vector2(h, v), TouchControl.GetHVBasedOnTouch());
    }

    [Fact]
    public void SplineMiddlePointsAreOnePerFourVerticesPlusTheFinish()
    {
        Play.Fresh();
        Main.RaceSplineVertices = Enumerable.Range(0, 8).Select(i => new Vector3(i, 0f, i * i)).ToList();
        List<Vector3> m = Main.GetRaceSplineMiddlePointsList();
        // Each middle point is the mean of the first two vertices of a group of four: v0 and v1
        // give (0.5, 0, 0.5), v4 and v5 give (4.5, 0, (16 + 25) / 2); the finish is the mean of v6
        // and v7, (36 + 49) / 2 = 42.5.
        Assert.Equal(new[] { new Vector3(0.5f, 0f, 0.5f), new Vector3(4.5f, 0f, 20.5f), new Vector3(6.5f, 0f, 42.5f) }, m);
    }

    [Fact]
    public void NextSplinePointStopsAtTheFinish()
    {
        Play.Start();
        Main.RaceSplineMiddlePoints = Enumerable.Range(0, 5).Select(i => new Vector3(i, 0f, 0f)).ToList();
        Main.Car[0].CarNextCheckPoint = 1;
        // Two points past the car's next checkpoint: 1 + 2 = 3.
        Assert.Equal(3, Main.GetNextRaceSplinePoint(0, 2));
        Main.Car[0].CarNextCheckPoint = 3;
        // 3 + 2 = 5 is past the last index, so it stops at 4, the finish.
        Assert.Equal(4, Main.GetNextRaceSplinePoint(0, 2));
    }

    [Fact]
    public void SplinePointsSortByDistanceSamplingEverySecond()
    {
        Play.Fresh();
        Main.RaceSplineMiddlePoints = new List<Vector3>
        {
            new Vector3(0f, 0f, 0f), new Vector3(10f, 0f, 0f), new Vector3(30f, 0f, 0f),
            new Vector3(9f, 0f, 0f), new Vector3(12f, 0f, 0f), new Vector3(10f, 0f, 1f),
        };
        // Only even indices are sampled: 4 is 2 away, 0 is 10 and 2 is 20, while the odd ones,
        // though 0 and 1 away, are left out.
        Assert.Equal(new[] { 4, 0, 2 }, Main.GetRaceSplineMiddlePointsSortedByDistance(new Vector3(10f, 0f, 0f)));
    }

    // All batched far LODs are destroyed by batching; the car's imposter keeps its own Lod_1 and
    // has no Lod_High, so a tree and the car cover every branch.
    [Theory]
    [InlineData(true, 0.25f, true, false, false)]
    [InlineData(true, 0.75f, false, true, false)]
    [InlineData(true, 1.5f, false, false, false)]
    [InlineData(false, 0.25f, false, true, false)]
    [InlineData(false, 1.5f, false, false, true)]
    public void ImposterLodFollowsCameraDistance(bool tree, float share, bool high, bool lod0, bool lod1)
    {
        Play.Start();
        // The first tree imposter or the car's, as the row asks.
        int i = Main.ImposterClass.FindIndex(c => tree ? c == Main.ImpostersClasses.Tree1 : c == Main.ImpostersClasses.Car);
        Assert.Equal(tree, Main.ImpostersLodHigh[i] != null);
        Assert.Equal(tree, Main.ImpostersLod1[i] == null);
        // The camera is set along x at the given share of this imposter's LOD distance.
        Camera.main.transform.position = Main.Imposters[i].position + new Vector3(Main.ImpostersLodDistance[i] * share, 0f, 0f);
        // For the tree a quarter shows the high LOD, three quarters LOD 0 and one and a half
        // neither; the car shows LOD 0 near and its Lod_1 far.
        Main.UpdateImposter(i);
        if (tree) Assert.Equal(high, Main.ImpostersLodHigh[i].activeSelf);
        Assert.Equal(lod0, Main.ImpostersLod0[i].activeSelf);
        if (!tree) Assert.Equal(lod1, Main.ImpostersLod1[i].activeSelf);
    }

    [Fact]
    public void SymbolNumberIsItsPlaceInTheSet()
    {
        Assert.Equal(23, TextToTexture.GetSymbolNumber("8"));
        Assert.Equal(94, TextToTexture.GetSymbolNumber(" "));
        // A character outside the set, or a string longer than one character, gives -1.
        Assert.Equal(-1, TextToTexture.GetSymbolNumber("é"));
        Assert.Equal(-1, TextToTexture.GetSymbolNumber("ab"));
    }

    [Fact]
    public void TextOffsetFollowsTheAnchor()
    {
        // Of the six values the anchor's column picks x from the first three (left 1, centre 2,
        // right 3) and its row picks y from the last three (lower 4, middle 5, upper 6).
        Assert.Equal(new Vector2(1f, 6f), TextToTexture.GetTextOffsetOnTexture(TextAnchor.UpperLeft, 1f, 2f, 3f, 4f, 5f, 6f));
        Assert.Equal(new Vector2(2f, 5f), TextToTexture.GetTextOffsetOnTexture(TextAnchor.MiddleCenter, 1f, 2f, 3f, 4f, 5f, 6f));
        Assert.Equal(new Vector2(3f, 4f), TextToTexture.GetTextOffsetOnTexture(TextAnchor.LowerRight, 1f, 2f, 3f, 4f, 5f, 6f));
    }

    // A 512 sheet whose glyph 23 ("8", cell at 153,357) is opaque in cell columns 5..30, rows 3..20.
    static void FontSheet()
    {
        Play.Fresh();
        // Row-major from the bottom: pixel (x, y) sits at y * 512 + x.
        Color32[] px = new Color32[512 * 512];
        for (int y = 3; y <= 20; y++)
            for (int x = 5; x <= 30; x++)
                px[(357 + y) * 512 + 153 + x] = new Color32(255, 255, 255, 255);
        Main.FontTexture = new Texture2D(512, 512);
        Main.FontTexture.SetPixels32(px);
        // Taken from the texture after its pixels are set, so both hold the same sheet.
        Main.FontTextureColors = Main.FontTexture.GetPixels32();
    }

    [Fact]
    public void GlyphRectIsTrimmedToItsOpaquePixels()
    {
        FontSheet();
        // The rect covers columns 156 to 184, two before the opaque 158 and one after 183, and
        // rows 357 to 380, three either side of the opaque 360 to 377.
        Assert.Equal(new Rect(156f, 357f, 29f, 24f), TextToTexture.GetSymbolRect(23));
        // The space has no opaque pixels; it still gets the width and height asserted below.
        Rect space = TextToTexture.GetSymbolRect(94);
        Assert.Equal(new Vector2(204f, 0f), new Vector2(space.x, space.y));
        Assert.Equal(51f * 0.178f, space.width, 4);
        Assert.Equal(1f, space.height);
    }

    [Fact]
    public void CentredTextLandsMidTextureAndLeavesTheBaseAlone()
    {
        FontSheet();
        Main.TextureAlpha8Base_128 = TextureHelpers.InstantiateTextureColorFilled(128, TextureFormat.Alpha8, new Color32(0, 0, 0, 0));
        // Every glyph's rect and pixels are filled in before any text is drawn.
        for (int i = 0; i < Main.SymbolRect.Length; i++)
        {
            Main.SymbolRect[i] = TextToTexture.GetSymbolRect(i);
            Main.SymbolColors[i] = TextToTexture.GetSymbolColors(i);
        }
        Texture2D t = TextToTexture.InstantiateTextTexture("8", 128, TextAnchor.MiddleCenter);
        // The 29x24 glyph goes at (64-14.5, 64-12) = (49, 52); its opaque block starts 2 right, 3 up.
        Color32[] px = t.GetPixels32();
        List<int> opaque = Enumerable.Range(0, px.Length).Where(p => px[p].a == 255).ToList();
        // One pixel for each opaque one in the glyph: 26 columns by 18 rows.
        Assert.Equal(26 * 18, opaque.Count);
        // First opaque pixel at (49 + 2, 52 + 3) = (51, 55), last at (51 + 25, 55 + 17) = (76,
        // 72), counting rows from the bottom.
        Assert.Equal(55 * 128 + 51, opaque.First());
        Assert.Equal(72 * 128 + 76, opaque.Last());
        // The text goes into a new texture; the base keeps every pixel clear.
        Assert.NotSame(Main.TextureAlpha8Base_128, t);
        Assert.All(Main.TextureAlpha8Base_128.GetPixels32(), c => Assert.Equal(0, c.a));
        // A character the font lacks is drawn as a space.
        Assert.Equal(TextToTexture.InstantiateTextTexture("8 ", 128, TextAnchor.LowerLeft).GetPixels32(),
            TextToTexture.InstantiateTextTexture("8\n", 128, TextAnchor.LowerLeft).GetPixels32());
    }

    [Fact]
    public void ScaleColorsPicksNearestPixels()
    {
        // 4x4 to 2x2 takes source x 0 and 2 on rows 0 and 2: indices 0, 2, 8, 10, whose reds are
        // 1, 3, 9, 11.
        Assert.Equal(new[] { 1, 3, 9, 11 }, Reds(TextureHelpers.ScaleColors(Ramp(16), 4, 4, 2, 2)));
    }

    [Fact]
    public void PartOfColorsIsCroppedBottomRowFirst()
    {
        // Rect (1, 2, 2, 2) covers x 1 to 2 on rows 2 to 3: indices 9, 10, 13, 14, reds 10, 11,
        // 14, 15, the part's bottom row first.
        Assert.Equal(new[] { 10, 11, 14, 15 }, Reds(TextureHelpers.GetPartOfTheColors(Ramp(16), 4, 4, new Rect(1f, 2f, 2f, 2f))));
    }

    [Fact]
    public void AddedPixelsGoIntoACopy()
    {
        Texture2D s = new Texture2D(4, 4);
        s.SetPixels32(Ramp(16));
        Texture2D t = TextureHelpers.AddPixelsToTexture(s, new[] { C(90), C(91), C(92), C(93) }, new Rect(1f, 2f, 2f, 2f), TextureFormat.RGBA32);
        // The four new pixels fill indices 9, 10, 13 and 14 of the same rect, in that order.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 90, 91, 12, 13, 92, 93, 16 }, Reds(t.GetPixels32()));
        // The source texture keeps its ramp.
        Assert.Equal(Enumerable.Range(1, 16), Reds(s.GetPixels32()));
    }

    [Fact]
    public void BlurAveragesTheForwardWindow()
    {
        // 3x3, value 10 * index; with size 3 pixel (x, y) averages x..2, y..2.
        Color32[] c = Enumerable.Range(0, 9).Select(i => new Color32((byte)(10 * i), 0, 0, (byte)(10 * i))).ToArray();
        Color32[] a = TextureHelpers.BlurColors(c, TextureFormat.Alpha8, 3, 3, true);
        // Pixel 0 averages all nine, 10 * 36 / 9 = 40; pixel 4 at (1, 1) averages 4, 5, 7, 8, 10 *
        // 24 / 4 = 60; pixel 2 averages 2, 5, 8, 10 * 15 / 3 = 50. Alpha8 keeps only alpha.
        Assert.Equal(new Color32(0, 0, 0, 40), a[0]);
        Assert.Equal(new Color32(0, 0, 0, 60), a[4]);
        Assert.Equal(new Color32(0, 0, 0, 50), a[2]);
        Color32[] rgb = TextureHelpers.BlurColors(c, TextureFormat.RGBA32, 3, 3, false);
        // In RGBA32 the red is blurred while alpha reads 255; pixel 8 averages only itself, 80.
        Assert.Equal(new Color32(40, 0, 0, 255), rgb[0]);
        Assert.Equal(new Color32(80, 0, 0, 255), rgb[8]);
    }

    [Theory]
    [InlineData(1f, 0f, new[] { 3, 2, 1, 6, 5, 4 })]
    [InlineData(0f, 1f, new[] { 4, 5, 6, 1, 2, 3 })]
    [InlineData(1f, 1f, new[] { 6, 5, 4, 3, 2, 1 })]
    [InlineData(0f, 0f, new[] { 0, 0, 0, 0, 0, 0 })]
    public void MirrorFlipsTheChosenAxes(float mx, float my, int[] expected)
    {
        // Three by two, rows 1 2 3 and 4 5 6: x reverses each row, y swaps the rows, both reverse
        // all six; with neither axis every red comes back 0.
        Color32[] m = TextureHelpers.MirrorColors(Ramp(6), 3, 2, new Vector2(mx, my));
        Assert.Equal(expected, Reds(m));
    }

    [Fact]
    public void LerpColorsGoesPartWay()
    {
        // Halfway from 0 to 255 is 127.5, kept as 127; the second line goes downward, 100 to 90
        // giving 95.
        Assert.Equal(new Color32(100, 50, 25, 127), TextureHelpers.LerpColors(new Color32(0, 0, 0, 0), new Color32(200, 100, 50, 255), 0.5f));
        Assert.Equal(new Color32(95, 0, 0, 255), TextureHelpers.LerpColors(new Color32(100, 0, 0, 255), new Color32(90, 0, 0, 255), 0.5f));
        // t is not clamped to 1: at 2 each channel doubles, 0.25 to 0.5 and 0.5 to 1.
        Color e = TextureHelpers.LerpColors(new Color(0f, 0f, 0f, 0f), new Color(0.25f, 0.5f, 0.5f, 0.5f), 2f);
        Assert.Equal(new Color(0.5f, 1f, 1f, 1f), e);
    }

    [Theory]
    [InlineData(Helpers.AnchorPoint.TopLeft, 0f, 2f, -2f, 0f)]
    [InlineData(Helpers.AnchorPoint.Center, -1f, 1f, -1f, 1f)]
    [InlineData(Helpers.AnchorPoint.BottomRight, -2f, 0f, 0f, 2f)]
    public void PlaneAnchorPutsThatCornerAtTheOrigin(Helpers.AnchorPoint anchor, float x0, float x1, float z0, float z1)
    {
        Vector3[] v = Helpers.InstantiatePlaneMesh(2f, 2f, 1, 1, anchor).vertices;
        Assert.Equal(new[] { x0, x1, z0, z1 }, new[] { v.Min(p => p.x), v.Max(p => p.x), v.Min(p => p.z), v.Max(p => p.z) });
    }

    [Fact]
    public void PlaneTrianglesAllFaceUp()
    {
        // Two by one with 2 and 3 segments: (2 + 1) * (3 + 1) = 12 vertices, and 2 * 3 quads of
        // two triangles give 36 indices.
        Mesh m = Helpers.InstantiatePlaneMesh(2f, 1f, 2, 3);
        Vector3[] v = m.vertices;
        int[] t = m.triangles;
        Assert.Equal(12, v.Length);
        Assert.Equal(2 * 3 * 2 * 3, t.Length);
        for (int i = 0; i < t.Length; i += 3)
            Assert.True(Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).y > 0f, "triangle " + i / 3);
        Assert.Equal(Enumerable.Repeat(Vector3.up, 12), m.normals);
    }

    [Fact]
    public void RotateMeshTurnsVerticesAndBounds()
    {
        Mesh m = Helpers.InstantiatePlaneMesh(2f, 2f);
        // 90° about x sends vertex 3, (1, 0, 1), to (1, -1, 0), and the bounds follow: 2 by 2 by
        // 0.
        Helpers.RotateMesh(m, Quaternion.Euler(90f, 0f, 0f));
        Vector3 far = m.vertices[3];
        Assert.True(Vector3.Distance(new Vector3(1f, -1f, 0f), far) < 1e-4f, far.ToString());
        Assert.True(Vector3.Distance(new Vector3(2f, 2f, 0f), m.bounds.size) < 1e-4f, m.bounds.size.ToString());
    }

    [Fact]
    public void CombineChildrenBakesWorldPositionsIntoTheRoot()
    {
        Play.Fresh();
        Transform root = new GameObject("root").transform;
        root.position = new Vector3(10f, 0f, 0f);
        // At x 10 with scale 2 the root's plane spans x 8 to 12.
        root.localScale = new Vector3(2f, 2f, 2f);
        root.gameObject.AddComponent<MeshFilter>().sharedMesh = Helpers.InstantiatePlaneMesh(2f, 2f);
        Transform[] kids = new Transform[2];
        for (int k = 0; k < 2; k++)
        {
            kids[k] = new GameObject("kid" + k).transform;
            kids[k].gameObject.AddComponent<MeshFilter>().sharedMesh = Helpers.InstantiatePlaneMesh(2f, 2f);
            kids[k].gameObject.layer = 8;
            // The second mesh object is nested under the first.
            kids[k].parent = k == 0 ? root : kids[0];
            // Kid 1 sits 5 local units along x from kid 0, doubled by the root's scale: world x
            // 20, its plane 18 to 22.
            kids[k].localPosition = new Vector3(5f * k, 0f, 0f);
            kids[k].localScale = Vector3.one;
        }
        Helpers.CombineChildren(root, new Material((Shader)null));
        Vector3[] v = root.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(12, v.Length);
        // Three planes of four vertices, root and kid 0 at 8 to 12 and kid 1 at 18 to 22, so world
        // positions are baked in.
        Assert.Equal(new[] { 8f, 22f }, new[] { v.Min(p => p.x), v.Max(p => p.x) });
        // The root is then reset to identity, takes the children's layer 8, and the children are
        // destroyed.
        Assert.Equal(Vector3.zero, root.position);
        Assert.Equal(Quaternion.identity, root.rotation);
        Assert.Equal(Vector3.one, root.localScale);
        Assert.Equal(8, root.gameObject.layer);
        Assert.True(kids[0] == null && kids[1] == null && root.childCount == 0);
    }

    [Fact]
    public void MeshToStringWritesObj()
    {
        Play.Fresh();
        GameObject g = new GameObject("quad");
        g.AddComponent<MeshFilter>().sharedMesh = Helpers.InstantiatePlaneMesh(1f, 1f);
        // Normals of (0.6, 0.8, 0) make the x flip show in the vn lines.
        g.GetComponent<MeshFilter>().sharedMesh.normals = Enumerable.Repeat(new Vector3(0.6f, 0.8f, 0f), 4).ToArray();
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "M" };
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes a decimal comma; the lines below still expect points, and the
        // culture is restored in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        string[] l;
        try { l = Helpers.MeshToString(g.GetComponent<MeshFilter>(), "Q").Split('\n'); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal("g Q", l[0]);
        // x is negated on output, so vertex 0 at (-0.5, 0, -0.5) is written 0.5 0 -0.5.
        Assert.Equal(new[] { "v 0.5 0 -0.5", "v -0.5 0 -0.5", "v 0.5 0 0.5", "v -0.5 0 0.5" }, l.Where(s => s.StartsWith("v ")));
        Assert.All(l.Where(s => s.StartsWith("vn ")), s => Assert.Equal("vn -0.6 0.8 0", s));
        Assert.Equal(new[] { "vt 0 0", "vt 1 0", "vt 0 1", "vt 1 1" }, l.Where(s => s.StartsWith("vt ")));
        Assert.Contains("usemtl M", l);
        // X is mirrored, so each face's order is reversed: the 1-based corners of (0, 2, 1), (2, 3, 1).
        Assert.Equal(new[] { "f 1/1/1 2/2/2 3/3/3", "f 3/3/3 2/2/2 4/4/4" }, l.Where(s => s.StartsWith("f ")));
    }

    [Fact]
    public void TangentsFollowUAndFlipSignWhenMirrored()
    {
        Mesh m = Helpers.InstantiatePlaneMesh(2f, 2f);
        m.RecalculateNormals();
        Helpers.RecalculateMeshTangents(m);
        Vector4 t = m.tangents[0];
        // With u running along +x the tangent is +x, with a handedness w of ±1.
        Assert.Equal(new Vector3(1f, 0f, 0f), new Vector3(t.x, t.y, t.z));
        Assert.Equal(1f, Mathf.Abs(t.w));
        // Flipping u turns the tangent to -x and flips the sign of w.
        m.uv = m.uv.Select(u => new Vector2(1f - u.x, u.y)).ToArray();
        Helpers.RecalculateMeshTangents(m);
        Vector4 mt = m.tangents[0];
        Assert.Equal(new Vector3(-1f, 0f, 0f), new Vector3(mt.x, mt.y, mt.z));
        Assert.Equal(-t.w, mt.w);
    }

    [Fact]
    public void SlowlySetNeverOvershoots()
    {
        int c = 0;
        List<int> up = new List<int>();
        for (int i = 0; i < 5; i++) up.Add(c = Helpers.SlowlySetBase(c, 10, 3));
        // 3 a step toward 10: 3, 6, 9, then 10 rather than 12, and it stays there.
        Assert.Equal(new[] { 3, 6, 9, 10, 10 }, up);
        // Downward as well: 6 less 4 is 2, and 2 stops at 0.
        Assert.Equal(2f, Helpers.SlowlySetBase(6f, 0f, 4f));
        Assert.Equal(0f, Helpers.SlowlySetBase(2f, 0f, 4f));
    }

    [Fact]
    public void TimedSlowlySetTakes25FramesForHalfASecond()
    {
        Play.Fresh();
        float c = 0f;
        int frames = 0;
        // Capped at 100 calls, so a value that never reaches 1 fails the count instead of looping
        // for ever.
        while (c != 1f && frames < 100)
        {
            c = Helpers.SlowlySetTimedBase(c, 0f, 1f, 0.5f);
            frames++;
        }
        // Each call moves 1/25 of the way, so half a second takes 25 calls of 0.02 s.
        Assert.Equal(25, frames);
    }

    [Fact]
    public void DiagonalSlowlySetArrivesOnEveryAxisTogether()
    {
        Vector3 c = Vector3.zero, n = new Vector3(4f, 2f, 0f);
        c = Helpers.SlowlySetDiagonally(c, n, 1f);
        // The largest axis moves 1 and the others in proportion, 2 / 4 giving 0.5 on y, so all
        // axes arrive together.
        Assert.Equal(new Vector3(1f, 0.5f, 0f), c);
        c = Helpers.SlowlySetDiagonally(Helpers.SlowlySetDiagonally(c, n, 1f), n, 1f);
        Assert.Equal(new Vector3(3f, 1.5f, 0f), c);
        // The fourth step lands exactly on n, and a call made at n stays there.
        Assert.Equal(n, Helpers.SlowlySetDiagonally(c, n, 1f));
        Assert.Equal(n, Helpers.SlowlySetDiagonally(n, n, 1f));
        // Rotations take the short way over the 0/360 seam.
        Quaternion q = Helpers.SlowlySetDiagonally(Quaternion.Euler(0f, 350f, 0f), Quaternion.Euler(0f, 10f, 0f), 5f);
        // 350° to 10° by 5 goes up to 355, not down to 345.
        Assert.Equal(355f, q.eulerAngles.y, 3);
    }

    [Fact]
    public void FracInvertedRoundsTowardZero()
    {
        // Rounds toward zero to a multiple of 2: 7.3 to 6 and -7.3 to -6, not -8.
        Assert.Equal(6f, Helpers.FracInverted(7.3f, 2f), 4);
        Assert.Equal(-6f, Helpers.FracInverted(-7.3f, 2f), 4);
    }

    [Fact]
    public void AngleIsClockwiseFromUpInZeroTo360()
    {
        Assert.Equal(0f, Helpers.AngleBetweenTwoPoints(new Vector2(0f, 1f)), 3);
        Assert.Equal(90f, Helpers.AngleBetweenTwoPoints(new Vector2(1f, 0f)), 3);
        Assert.Equal(270f, Helpers.AngleBetweenTwoPoints(new Vector2(-1f, 0f)), 3);
    }

    [Fact]
    public void LastNotEqualCurrentReportsAndKeepsChanges()
    {
        string last = "a";
        // Returns whether the value changed and stores the new one; null counts as a value like
        // any other.
        Assert.False(Helpers.LastNotEqualCurrent(ref last, "a"));
        Assert.True(Helpers.LastNotEqualCurrent(ref last, "b"));
        Assert.Equal("b", last);
        Assert.True(Helpers.LastNotEqualCurrent(ref last, null));
        Assert.False(Helpers.LastNotEqualCurrent(ref last, null));
    }

    [Fact]
    public void FindAllIndexGivesEachMatchItsOwnIndex()
    {
        // The two 5s keep their own indices, 0 and 2, alongside 6 at 3.
        Assert.Equal(new[] { 0, 2, 3 }, Helpers.FindAllIndex(new List<int> { 5, 7, 5, 6 }, x => x != 7));
    }

    [Fact]
    public void ColliderCornersAreScaledOnceAroundItsCentre()
    {
        Play.Fresh();
        GameObject g = new GameObject("box");
        Mesh box = new Mesh();
        // The three vertices' bounds run from (1, 0, 0) to (3, 2, 2); these two corners are looked
        // for below.
        box.vertices = new[] { new Vector3(1f, 0f, 0f), new Vector3(3f, 2f, 2f), new Vector3(1f, 2f, 0f) };
        box.triangles = new[] { 0, 1, 2 };
        g.AddComponent<MeshFilter>().sharedMesh = box;
        g.AddComponent<MeshCollider>();
        g.transform.position = new Vector3(10f, 0f, 0f);
        g.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        g.transform.localScale = new Vector3(2f, 2f, 2f);
        Vector3[] corners = Helpers.GetColliderVertexPositions(g);
        Vector3[] local = { new Vector3(3f, 2f, 2f), new Vector3(1f, 0f, 0f) };
        foreach (Vector3 c in local)
            Assert.Contains(corners, p => Vector3.Distance(p, g.transform.TransformPoint(c)) < 1e-3f);
        // The object's rotation is the same after the call.
        Assert.Equal(Quaternion.Euler(0f, 90f, 0f), g.transform.rotation);
    }
}
