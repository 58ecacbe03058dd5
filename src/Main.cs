/*
 * Runs a one-scene racing game from a single MonoBehaviour whose static fields hold all shared
 * state: the terrain, the scattered grass, trees, bushes and animals, two cars, a generated race
 * track and a screen-space interface. Start builds everything once in dependency order. The
 * terrain comes first because every placement routine raycasts its collider, and the cars come
 * before the camera and interface, which read the player car's bounds. Update then runs a small
 * screen state machine kept in CurrentScreen: buttons move between the menu, choosing, start,
 * race, pause and finish screens, and only the Race screen runs checkpoints, car input, damage,
 * shadows and per-car colliders. Distance-based detail switching for every scattered object goes
 * through parallel imposter lists, filled by AddImposter and read by UpdateImposter. A 32 by 32
 * grid of squares limits which trees and animals are checked for collision near the player car.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
public class Main : MonoBehaviour {
	/// <summary>
	/// Screens of the state machine driven from Update; Count is a trailing sentinel that the shown
	/// code never assigns as a screen.
	/// </summary>
	public enum MenuScreens { MainMenu, CarChoosing, RaceChoosing, Pause, RaceStart, RaceGo, Race, RaceFinish, Count }
	/// <summary>
	/// Written by the button handlers and by UpdateCarInput when the player finishes; Update
	/// compares it with LastScreen so the pause and finish effects fire once per change.
	/// </summary>
	public static MenuScreens CurrentScreen = MenuScreens.MainMenu;
	
	/// <summary>
	/// Set at start by UpdatePlatformVariables from Application.platform; the Android flag gates
	/// the Android ad calls.
	/// </summary>
	public static bool PlatformAndroid = false;
	public static bool PlatformIOS = false;
	
	/// <summary>
	/// When true, ads are requested in Start, on reaching the last checkpoint and on entering
	/// Pause.
	/// </summary>
	public static bool FreeVersion = true;
	
	/// <summary>
	/// Squares per side of the collision lookup grid; with TerrainSize 768 each square is 24 units
	/// wide (GetSquareSize), and square numbers run row-major by Z from 0 to 1023.
	/// </summary>
	public static int SectorsResolution = 32;

	/// <summary>
	/// Used only when the terrain is generated rather than loaded: 32 cells per side give 33 by 33
	/// vertices and cells 24 units wide.
	/// </summary>
	public static int TerrainResolution = 32; // Resolution of Terrain
	
	/// <summary>
	/// After InstantiateTerrain shifts the terrain by half this value it spans -384 to 384 on X and
	/// Z, which is the range GetTerrainRaycastHitAtPoint accepts.
	/// </summary>
	public static int TerrainSize = 768; // Размер ландшафта
	public static LayerMask TerrainLayer;
	public static Transform gTerrain;
	/// <summary>
	/// Used in UpdateCamera: at 20 m/s the wanted follow distance grows by 20 × 0.05 = 1 unit.
	/// </summary>
	float distanceMultiplier = 0.05f; // зависимость скорости смещения камеры
	
	/// <summary>
	/// Set in SetupCamera from the player car's length.
	/// </summary>
	float distance; // The default distance for a camera
	/// <summary>
	/// InstantiateGrass divides TerrainSize by this cell width, which gives 48 grass cells per
	/// side.
	/// </summary>
	public static float BaseGrassBatchSetWidth = 16f; // we suppose, that this value is larger, then grass width (default 5)
	public static int BaseGrassBatchRowCount = 9; // Count of the grass row in a set
	float height; // The default height for a camera
	/// <summary>
	/// SetupCamera sets it to the car's height. UpdateCamera uses it both as the per-second rate of
	/// the height easing and as the look-at height above the car.
	/// </summary>
	float heightDamping; // How slowly the camera moves into its new position
	float usedDistance; // Distance, that we use for movement per frame
	float currentRotationAngle; // The default rotation angle for a camera is 0
	float currentHeight; // The default height
	/// <summary>
	/// Detail switch distances per kind. Half of each is also written to the matching materials as
	/// WindDistance.
	/// </summary>
	public static float GrassLodDistance = 150f;
	public static float GrassWindForce = 0.4f;
	public static float GrassFlatteningMultiplier = 1f;
	public static float BushesLodDistance = 87.5f;
	public static float BushesWindForce = 0.125f;
	public static float BushesFlatteningMultiplier = 1f;
	public static float TreesLodDistance = 125f;
	public static float TreesWindForce = 0.125f;
	public static float TreesFlatteningMultiplier = 0f;
	public static float AnimalsLodDistance = 125f;
	
	/// <summary>
	/// CarLodDistance is the opponent car's imposter distance. CarWaitDistance is how close the
	/// player must be before the opponent moves, unless the opponent is behind in checkpoints.
	/// </summary>
	public static float CarLodDistance = 100f;
	public static float CarWaitDistance = 100f;
	
    /// <summary>
    /// TerrainSize / 768 is integer division done before the conversion to float, so this is a
    /// whole number: 1 at the default size and 0 for any size below 768.
    /// </summary>
    public static float TerrainSizeK = TerrainSize / 768;
    /// <summary>
    /// With the factor 1 these give 20, 16 and 8 rows, so 400 trees, 256 bushes and 64 animals.
    /// </summary>
    public static int TreesRowCount = (int)(20 * TerrainSizeK); // Количество колонок и строк расстановки деревьев
    public static int BushesRowCount = (int)(16 * TerrainSizeK); // Количество колонок и строк расстановки кустов
    public static int AnimalsRowCount = (int)(8 * TerrainSizeK); // Количество колонок и строк расстановки животных
	
	
	/// <summary>
	/// Seconds a nearly stopped car with a wheel off the ground must wait before
	/// UpdateCarStandAfterRolled lifts and levels it.
	/// </summary>
	public static float CarStandAfterRolledTimePeriod = 4f;
	
	public static float TerrainRaycastHeightAdditional = 10f;
	/// <summary>
	/// Start height and length of the downward rays cast by GetTerrainRaycastHitAtPoint.
	/// </summary>
	public static float TerrainRaycastHeight = TerrainMaxHeight + TerrainRaycastHeightAdditional;
	public static float TerrainRaycastDistance = TerrainMaxHeight + (TerrainRaycastHeightAdditional * 2f);
	
	public static float TerrainSizeHalf = TerrainSize * 0.5f;
	/// <summary>
	/// Margin from the terrain edge. The boundary walls stand this far in, and the race knots keep
	/// twice this, 100 units, from each edge.
	/// </summary>
	public static float TerrainOffset = 50f;
	
	public static float TerrainMaxHeight = 2.5f; // Максимальная высота ландшафта
	public static float TerrainMaxHeightHalf = TerrainMaxHeight * 0.5f;
	/// <summary>
	/// Filled with each vertex height only when InstantiateTerrain generates the mesh; the loading
	/// path leaves it empty.
	/// </summary>
	public static List<float> TerrainBasePointHeight = new List<float>();
	
	/// <summary>
	/// Set in Start from GetTileSize, a quarter of TerrainSize (192 for 768).
	/// </summary>
	public static float TileSize = 0f;
	public static float TileSizeHalf = 0f;
	
	public static float GEARSPEEDMIN = 0.2f; // Spedd to change gear (G-sensor-invariant)

    /// <summary>
    /// Zero-based track number chosen on the race choosing screen. Update reseeds
    /// UnityEngine.Random with it every frame and it indexes PlayerTime; the interface shows Seed +
    /// 1.
    /// </summary>
    public static int Seed = 0;
    public static int SeedsCount = 100;
    /// <summary>
    /// Best time per track in seconds. Start reads it from PlayerPrefs or fills it with Infinity,
    /// which stands for no record yet.
    /// </summary>
    public static float[] PlayerTime = new float[SeedsCount];
    public static string PlayerTimeKey = "PlayerTime";

    /// <summary>
    /// Index 0 is the player's physics car and index 1 the opponent built from the imposter prefab,
    /// in the order Start creates them.
    /// </summary>
    public static List<CarClass> Car = new List<CarClass>();

    /// <summary>
    /// Trail renderer of the current race track; GetRaceSpline replaces it each time a track is
    /// built.
    /// </summary>
    public static SplineTrailRenderer s;
    /// <summary>
    /// Grid square of each physics car now and last frame. Entries are appended only for cars
    /// without external input, so these indices match Car only because Start creates the physics
    /// car first.
    /// </summary>
    public static List<int> CarSquareNumber = new List<int>();
    public static List<int> LastCarSquareNumber = new List<int>();
    /// <summary>
    /// For each physics car, the indices into Trees (and Animals below) that lie in the car's 3 by
    /// 3 block of squares; rebuilt when the car changes square.
    /// </summary>
    public static List<List<int>> TreesNumbersInCarSquares = new List<List<int>>();
    public static List<List<int>> AnimalsNumbersInCarSquares = new List<List<int>>();
	
	
	/// <summary>
	/// A car reaches its next checkpoint when its position is closer than this to that checkpoint's
	/// middle point.
	/// </summary>
	public static float CarCheckPointDistance = 10f;

    public static float RaceSplineSegmentWidth = 18f;
    public static float RaceSplineHeightOffset = 0.9f;
    /// <summary>
    /// A candidate knot is kept only if the yaw of the turn from the previous segment, read as
    /// eulerAngles.y from 0 to 360, is at most this.
    /// </summary>
    public static float RaceSplineMaxAngle = 157.5f;
    /// <summary>
    /// Track mesh vertices after scaling and terrain draping. GetRaceSplineMiddlePointsList reads
    /// them in blocks of four, and HideFarRaceSplineVertices recolours the same blocks through
    /// RaceSplineColors.
    /// </summary>
    public static List<Vector3> RaceSplineVertices = new List<Vector3>();
    public static List<Color32> RaceSplineColors = new List<Color32>();
    /// <summary>
    /// Centre line of the track: one point per block of four vertices plus a final point.
    /// Checkpoints, the start positions and the finish flag are all taken from this list.
    /// </summary>
    public static List<Vector3> RaceSplineMiddlePoints = new List<Vector3>();
    /// <summary>
    /// Summed by CalculateCheckPointsCount over the straight steps between checkpoints.
    /// </summary>
    public static float RaceSplineLength = 0f;
    public static float DiagonalK;
    public static int CheckPointsCount = 0;
    /// <summary>
    /// GetRaceSplineMiddlePointsSortedByDistance considers only every second middle point.
    /// </summary>
    public static int RaceSplinePointsApproximityStep = 2;
    /// <summary>
    /// Gap in middle-point indices between checkpoints. It is used both to count checkpoints and to
    /// advance a car's next checkpoint, so the two always agree.
    /// </summary>
    public static int CheckpointsApproximityStep = 6;
    public static List<string> InstructionLine = new List<string>();
    public static List<TextPlane> InstructionLineTextPlane = new List<TextPlane>();
    public static List<Vector2> InstructionLineTextPlanePosition = new List<Vector2>();
    public static float InstructionTextPlaneSize = 0.8f;
    public static List<string> FinishTextLine = new List<string>();
    public static List<TextPlane> FinishTextLineTextPlane = new List<TextPlane>();
    public static List<Vector2> FinishTextLineTextPlanePosition = new List<Vector2>();
    public static float FinishTextTextPlaneSize = 0.4f;
    
    /// <summary>
    /// Random knot attempts per track. Rejected candidates are not retried, so a track has at most
    /// this many knots plus a duplicated first one and a duplicated last one.
    /// </summary>
    public static int RaceSplineKnotsBaseRowCount = 45;
    public static Transform RaceSplineTransform;
    /// <summary>
    /// Set in Start to the player car's width.
    /// </summary>
    public static float RaceSplineThickness;
	
	/// <summary>
	/// Height kept between each shadow vertex and the terrain under it.
	/// </summary>
	public static float ShadowOffsetY = 0.1f;

	public static Material TerrainMaterial;
    public static Material RaceSplineMaterial;
	public static Material Car2Material;
	public static Material ShadowMaterial;
	
	/// <summary>
	/// Skybox mesh scaled to three terrain widths, turned slowly and kept on the camera by
	/// UpdateSky.
	/// </summary>
	public static Transform SkyTransform;
	public static float SkyAngle;
	
	/// <summary>
	/// Prefab for the opponent car, which UpdateCarInput moves directly instead of through physics.
	/// </summary>
	public static GameObject CarImposter;
	
	public static GameObject BaseCarPrefab;
    public static Mesh BaseCarBodyMesh;
    public static Mesh BaseCarBodyColliderMesh;
    public static GameObject CarWheelPrefab;
    public static List<GameObject> AnimalMesh = new List<GameObject>();
    public static List<BatchElementClass> Trees = new List<BatchElementClass>();
    public static List<BatchElementClass> Animals = new List<BatchElementClass>();
    public static Color GrassColor1 = new Color(188f / 255f, 156f / 255f, 105f / 255f, 255f / 255f);
    public static Color GrassColor2 = new Color(93f / 255f, 92f / 255f, 40f / 255f, 255f / 255f);
    public static Color TerrainColor = new Color(155f / 255f, 155f / 255f, 155f / 255f, 255f / 255f);
    /// <summary>
    /// Renderer bounds of the player car, measured just after it is built in Start. Camera
    /// distances, race placement and the opponent's height above the ground all read them.
    /// </summary>
    Bounds Car0OriginalBounds;
	
	public static AudioClip CarEngineSound;
    public static AudioClip CarSkidSound;
    public static AudioClip CarImpactSound;
	
	public static AudioSource MusicSoundSource;
    public static AudioClip MusicSound;
	
	public static Transform Skidmarks;
	
	public static Material TreeBarkMaterial;
	public static Material TreeLeavesMaterial;
	public static Transform TreesTransform;
	/// <summary>
	/// One bark mesh per tree type, taken from the first instance of that type. UpdateTreeCollider
	/// gives it to the per-car tree collider.
	/// </summary>
	public static Mesh[] TreeBarkMesh;
	
	public static Transform BushesTransform;
	public static Transform Bushes1Transform;
	
	public static Transform AnimalsTransform;
	/// <summary>
	/// One mesh per animal type, taken from a throwaway instance in InstantiateAnimals and given to
	/// the per-car animal collider.
	/// </summary>
	public static Mesh[] AnimalColliderMesh;
	
    public static GameObject BaseGrass;
    public static float BaseGrassWidth;
    public static float BaseGrassHeight;
    public static float BaseGrassHeightHalf;
    public static Material GrassMaterial;
    public static Material GrassColor1Material;
    public static Material GrassColor2Material;
    public static Mesh BaseGrassBatchMesh;
	
	public static Material BushMaterial;
	
	/// <summary>
	/// Kind tag per imposter, so BatchLods1 can merge the far-distance parts of one kind into
	/// shared meshes; Count is a trailing sentinel.
	/// </summary>
	public enum ImpostersClasses { Grass1, Grass2, Bush, Tree1, Tree2, Tree3, Tree4, Elephant, Rhinoceros, Car, Count }
	/// <summary>
	/// Entry in Trees or Animals. tTransform is the instance's Lod_0 part, tTypeNumber its prefab
	/// index, tHeight the measured type height, and SquareNumber the grid square of its planned
	/// position.
	/// </summary>
	public class BatchElementClass
	{
		public Transform tTransform;
		public MeshFilter tMeshFilter;
		public int tTypeNumber;
		public float tHeight;
		public int SquareNumber;
	}
	
	/// <summary>
	/// Interface text quad. tResolution is its texture size in pixels, tSize its width in
	/// normalized screen units, and tPosition the centre last set by the Update*TextPlane methods.
	/// </summary>
	public class TextPlane
	{
		public Transform tPlane;
		public TextAnchor textAnchor;
		public int tResolution;
		public float tSize;
		public Vector2 tPosition;
	}
	
	/// <summary>
	/// Group built by BatchObjectParts: indices into its input list, their summed vertex count, and
	/// the parent object they are merged under.
	/// </summary>
	public class GameObjectsBatch
	{
		public int VertsCount;
		public List<int> ObjectsNumbersList;
		public Transform bTransform;
	}
	
	/// <summary>
	/// Screen seen at the last check in Update. IsButtonPressed ignores presses while it differs
	/// from CurrentScreen.
	/// </summary>
	public static MenuScreens LastScreen = MenuScreens.MainMenu;
    public static AudioSource CheckPointSoundSource;
    public static AudioClip CheckPointSound;
    public static AudioClip CheckPoint2Sound;
    public static float CheckPointSoundVolume = 0.25f;
    public static Transform FinishFlag;
    /// <summary>
    /// The pole is 3.6 tall and the cloth 1.2; InstantiateRace places the pole's centre half the
    /// pole height above the finish point.
    /// </summary>
    public static float FinishFlagHeight = 3.6f;
    public static float FinishFlagClothHeight = 1.2f;
    public static float FinishFlagThickness = 0.08f;
    /// <summary>
    /// Set in Start to 1.25 times the player car's width. Update sends it as the w component of
    /// _FlatteningPos to the grass and bush materials.
    /// </summary>
    public static float CarInteractionDistance = 0f;

    /// <summary>
    /// Parallel lists filled together by AddImposter, one entry per scattered object at the same
    /// index in each: root, Lod_0, Lod_1, optional Lod_High, switch distance and kind.
    /// </summary>
    public static List<Transform> Imposters = new List<Transform>();
    public static List<GameObject> ImpostersLod0 = new List<GameObject>();
    public static List<GameObject> ImpostersLod1 = new List<GameObject>();
    public static List<GameObject> ImpostersLodHigh = new List<GameObject>();
    public static List<float> ImpostersLodDistance = new List<float>();
    public static List<ImpostersClasses> ImposterClass = new List<ImpostersClasses>();
    public static Camera InterfaceCamera;
    /// <summary>
    /// Gap between interface items and the screen edge, in normalized screen units.
    /// </summary>
    public static float InterfaceOffset = 0.02f;
    public static bool TouchControlInstantiated = false;
    public static Mesh InterfacePlaneMesh;
    public static Shader InterfaceTextureShader;
    public static Shader InterfaceTextureShadowedShader;
    public static Shader InterfaceTextShader;
    public static Texture2D FontTexture;
    public static float SymbolHeight;
    /// <summary>
    /// One rectangle and one colour block per font symbol, sized from TextToTexture.fontSymbols and
    /// filled by SymbolsLoad.
    /// </summary>
    public static Rect[] SymbolRect = new Rect[TextToTexture.fontSymbols.Length];
    public static Color32[] FontTextureColors;
    public static Color32[][] SymbolColors = new Color32[TextToTexture.fontSymbols.Length][];
    /// <summary>
    /// Refreshed every frame from Helpers.GetResolutionAspect. Every interface item multiplies its
    /// vertical size and vertical offsets by it.
    /// </summary>
    public static float ResolutionAspect = 0f;
    /// <summary>
    /// Text width per texture pixel. A 256-pixel plane is 0.2 wide with the small factor and 1.0
    /// with the big one.
    /// </summary>
    public static float TextPlaneSizeMultiplierSmall = 1f / 1280f;
    public static float TextPlaneSizeMultiplierBig = 1f / 256f;
    /// <summary>
    /// Empty Alpha8 textures from 64 to 1024 pixels, created in InstantiateInterface.
    /// </summary>
    public static Texture2D TextureAlpha8Base_64;
    public static Texture2D TextureAlpha8Base_128;
    public static Texture2D TextureAlpha8Base_256;
    public static Texture2D TextureAlpha8Base_512;
    public static Texture2D TextureAlpha8Base_1024;
    public static TextPlane CarCheckpointsCountTextPlane = new TextPlane();
    public static TextPlane CarTimerTextPlane = new TextPlane();
    public static TextPlane TrackNumberTextPlane = new TextPlane();
    public static TextPlane CheckpointsWordTextPlane = new TextPlane();
    public static TextPlane CheckpointsCountTextPlane = new TextPlane();
    public static TextPlane SeedTextPlane = new TextPlane();
    public static TextPlane CarChooseTextPlane = new TextPlane();
    public static TextPlane RaceChooseTextPlane = new TextPlane();
    public static TextPlane GoProTextPlane = new TextPlane();
    public static TextPlane GoTextPlane = new TextPlane();
	public static Texture2D PauseTexture;
	public static Texture2D PlayTexture;
	public static Transform PauseButtonTransform;
	public static Texture2D RepeatTexture;
	public static Transform RepeatButtonTransform;
	public static Texture2D HomeTexture;
	public static Transform HomeButtonTransform;
	public static Texture2D RacePlayTexture;
	public static Transform RacePlayButtonTransform;
	public static Texture2D LeftTexture;
	public static Transform LeftButtonTransform;
	/// <summary>
	/// Time the Left button has been held since its last step; reset by a release and after each
	/// 0.2-second repeat.
	/// </summary>
	public static float LeftButtonTime = 0f;
	public static Texture2D RightTexture;
	public static Transform RightButtonTransform;
	public static float RightButtonTime = 0f;
	public static Texture2D GoProTexture;
	public static Transform GoProButtonTransform;
	public static Transform GoButtonTransform;
	public static Texture2D GoTexture;
	
	/// <summary>
	/// Index into CarMaterial of the player's body material, wrapped around by
	/// UpdateCarChoosingCarMaterialNumber.
	/// </summary>
	public static int Car0MaterialNumber = 0;
	List<Material> CarMaterial = new List<Material>(); // ready for other cars
	
	/// <summary>
	/// All state of one car. The physics car uses the rigidbody, wheel, sound, damage and collider
	/// fields. The opponent has no body or rigidbody and uses mainly cTransform, the shadow fields,
	/// Speed, CarTargetPositionY and the checkpoint fields.
	/// </summary>
	public class CarClass
	{
        public Transform cTransform;
        public Transform CarBody;
        /// <summary>
        /// Indexed 0 to 3 as FL, FR, RL, RR in InstantiateCar.
        /// </summary>
        public Transform[] Wheel = new Transform[4];
        public Transform[] Brake = new Transform[4];
        public Transform[] Tire = new Transform[4];
        public List<CarWheel> cCarWheel;
        public Rigidbody cRigidbody;
        public Transform shadow;
        public MeshFilter shadowMeshFilter;
        public Mesh shadowMesh;
        public Vector3[] shadowMeshVertices;
        public CarControl cControl;
        public CarVisuals cVisuals;
        public CarSound cSound;
        public bool cExternalInput;
        public float TimeAfterRolled;
        public Transform TreeCollider;
        /// <summary>
        /// -1 until UpdateTreeCollider first finds a tree. The collider is moved only when the
        /// nearest index differs from this stored one; lastNearestAnimalNumber below works the same
        /// way.
        /// </summary>
        public int lastNearestTreeNumber = -1;
        public MeshCollider TreeMeshCollider;
        public Transform AnimalCollider;
        public int lastNearestAnimalNumber = -1;
        public MeshCollider AnimalMeshCollider;
        public float Speed;
        /// <summary>
        /// Index into RaceSplineMiddlePoints of the checkpoint being driven to. -1 makes the next
        /// UpdateCarInput call count a pass at once and pick the first real checkpoint.
        /// </summary>
        public int CarNextCheckPoint = -1;
        /// <summary>
        /// Starts at -1 so the immediate first pass brings it to 0.
        /// </summary>
        public int CarPassedCheckPointsCount = -1;
        public Transform CarNextCheckPointTransform;
        /// <summary>
        /// Straight distance between the checkpoints the player has passed, summed in
        /// UpdateCarInput.
        /// </summary>
        public float CarPassedCheckPointsLength;
        /// <summary>
        /// Player race time, advanced in Update only on the Race screen.
        /// </summary>
        public float CarPassedSeconds;
        /// <summary>
        /// Whole seconds last drawn on the timer, so the timer texture is redrawn only once per
        /// second.
        /// </summary>
        public int LastCarSecondsInt;
        /// <summary>
        /// Opponent height, eased toward the terrain height plus half the player car's height.
        /// </summary>
        public float CarTargetPositionY;
        public Vector3 CarNextRaceHeightedSplinePoint;
		
		
		// Variables
		public float deformRadiusSqr;
		/// <summary>
		/// deformRadiusSqr and maxDeformSqr are squares cached by InitCarDamage so the per-vertex
		/// tests can compare squared lengths: 0.5 gives 0.25 and 0.2 gives 0.04.
		/// </summary>
		public float maxDeformSqr;
		
		/// <summary>
		/// The impact or drag velocity must exceed this, compared squared as 6.25, before
		/// UpdateCarDamage deforms anything.
		/// </summary>
		public float minForce = 2.5f;
		public float multiplier = 0.2f;
		
		public float deformRadius = 0.5f;
		
		public float deformNoise = 0.03f; // noise to add to the deformation - gives more variance in the damage
		/// <summary>
		/// DeformMesh limits each vertex to this distance from its undeformed position; the squared
		/// value used in the test is maxDeformSqr.
		/// </summary>
		public float maxDeform = 0.2f; // maximum squared distance that vertices are allowed to be deformed
		
		// List of mesh filters we want to deform
		public List<MeshFilter> DeformMeshes = new List<MeshFilter>();
		public List<MeshCollider> DeformColliders = new List<MeshCollider>();
		
		// Mesh information
		public List<Vector3[]> m_meshData = new List<Vector3[]>();
		public List<Vector3[]> m_colliderData = new List<Vector3[]>();
	}
	/// <summary>
	/// Caches the font texture's pixels and each symbol's rectangle and colour block from
	/// TextToTexture; SymbolHeight is one over the number of symbols per side of the font grid.
	/// </summary>
	public static void SymbolsLoad()
	{
		FontTexture = Resources.Load("Textures/FontBlurred") as Texture2D;
		FontTextureColors = FontTexture.GetPixels32();
		for (int i = 0; i < SymbolRect.Length; i++)
		{
			SymbolRect[i] = TextToTexture.GetSymbolRect(i);
			SymbolColors[i] = TextToTexture.GetSymbolColors(i);
		}
	
		SymbolHeight = 1f / TextToTexture.fontSideCount;
	}
	/// <summary>
	/// Prepares a physics car for deformation: it caches the squared limits, registers the body's
	/// mesh filter and collider, and records their starting vertices. The car must already be in
	/// Car and have a CarBody, so InstantiateCar calls it only for the physics car.
	/// </summary>
	public static void InitCarDamage(int CarNumber)
	{
        Car[CarNumber].deformRadiusSqr = Car[CarNumber].deformRadius * Car[CarNumber].deformRadius;
        Car[CarNumber].maxDeformSqr = Car[CarNumber].maxDeform * Car[CarNumber].maxDeform;
		// We want to instantiate our data as soon as we load the vehicle, rather
		// than waiting till the first collision. We need to know the original state
		// of the mesh in order to check how far it is deformed
		
		// Only the car's body mesh (CarBody) is deformed
		Car[CarNumber].DeformMeshes.Add(Car[CarNumber].CarBody.GetComponent<MeshFilter>());
		Car[CarNumber].DeformColliders.Add(Car[CarNumber].CarBody.GetComponent<MeshCollider>()); // if we collide with collider and the mesh isn't deformed we risk the player having an advantage or disadvantage on collisions
		
		for(int i = 0; i < Car[CarNumber].DeformMeshes.Count; i++)
		{
            // Reading .mesh gives this renderer its own copy of the mesh, so deforming it leaves
            // the shared BaseCarBodyMesh untouched.
            Car[CarNumber].m_meshData.Add(Car[CarNumber].DeformMeshes[i].mesh.vertices);
		}

		for(int i = 0; i < Car[CarNumber].DeformColliders.Count; i++)
		{
        	// Starting vertices of the shared collider asset, used as the reference when collider
        	// deformation is limited.
        	Car[CarNumber].m_colliderData.Add(Car[CarNumber].DeformColliders[i].sharedMesh.vertices);
        }
	}

	/// <summary>
	/// Pushes vertices near a contact point along the contact force. The push falls off linearly to
	/// zero at deformRadius, gets a little random noise, and is limited to maxDeform from each
	/// vertex's starting position. Point and force are first converted into localTransform's space.
	/// Example: with radius 0.5, a vertex 0.25 from the contact moves by half the force; if its
	/// total offset then reaches 0.3, it is pulled back to 0.2 along the same direction.
	/// </summary>
	public static void DeformMesh(int CarNumber, Mesh mesh, Vector3[] originalMesh, Transform localTransform, Vector3 contactPoint, Vector3 contactForce) 
	{
		// Starts from the current, already deformed vertices, so damage builds up over repeated
		// hits.
		Vector3[] vertices = mesh.vertices;
        Vector3 relativePoint = localTransform.InverseTransformPoint(contactPoint);
        Vector3 relativeContactForce = localTransform.InverseTransformDirection(contactForce);
		
		for (int v = 0; v < vertices.Length; v++) 
		{
			// The squared distance is tested against deformRadiusSqr; the square root is taken
			// only for vertices inside the radius.
			float sqrMag = (relativePoint - vertices[v]).sqrMagnitude;
			if(sqrMag < Car[CarNumber].deformRadiusSqr)
			{
                vertices[v] += (relativeContactForce) * ( (Car[CarNumber].deformRadius - Mathf.Sqrt(sqrMag) ) / Car[CarNumber].deformRadius) + UnityEngine.Random.onUnitSphere * Car[CarNumber].deformNoise;
				
				// originalMesh must have the same vertex count and order as the mesh being
				// deformed.
				Vector3 deform = vertices[v] - originalMesh[v];

				if(deform.sqrMagnitude > Car[CarNumber].maxDeformSqr)
				{
                    vertices[v] = originalMesh[v] + (deform.normalized * Car[CarNumber].maxDeform);
				}
			}
		}
		
		// Normals and bounds are recomputed after the new vertices are written, so lighting and
		// culling follow the new shape.
		mesh.MarkDynamic();
		mesh.vertices = vertices;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Turns the impact or drag velocity recorded by the car's CarVisuals into a world-space force
	/// and applies it to every deform mesh and collider of the car. An impact above minForce takes
	/// precedence; drag is scaled 20 times weaker (0.01 against 0.2). Example: a local impact
	/// velocity of length 5 (squared 25 &gt; 6.25) gives a force of length 5 × 0.2 × 0.2 = 0.2.
	/// </summary>
	public static void UpdateCarDamage(int CarNumber)
	{
		Vector3 forceVector = Vector3.zero;
		
		float minForceSqr = Car[CarNumber].minForce * Car[CarNumber].minForce;
		// Both thresholds compare squared lengths with minForce squared.
		if(Car[CarNumber].cVisuals.localImpactVelocity.sqrMagnitude > minForceSqr)
		{
			// we have enough force on impact to deform parts of the car significantly
            forceVector = Car[CarNumber].cTransform.TransformDirection(Car[CarNumber].cVisuals.localImpactVelocity) * Car[CarNumber].multiplier * 0.2f;
		}
		else if(Car[CarNumber].cVisuals.localDragVelocityDiscrete.sqrMagnitude > minForceSqr)
		{
			// we are just dragging somthing - the deformation will be very small, almost unnoticeable
            forceVector = Car[CarNumber].cTransform.TransformDirection(Car[CarNumber].cVisuals.localDragVelocityDiscrete) * Car[CarNumber].multiplier * 0.01f;
		}

		// A zero force means neither threshold was passed this frame, so no mesh is touched.
		if(forceVector.sqrMagnitude > 0.0f)
		{
			// need to calculate collision point locally, as the car might be moving
            Vector3 collisionPoint = Car[CarNumber].cTransform.TransformPoint(Car[CarNumber].cVisuals.localImpactPosition);

            for (int i = 0; i < Car[CarNumber].DeformMeshes.Count; i++)
            {
                DeformMesh(CarNumber, Car[CarNumber].DeformMeshes[i].mesh,
				           Car[CarNumber].m_meshData[i],
                           Car[CarNumber].DeformMeshes[i].transform,
                           collisionPoint,
						   forceVector);
			}

            if (Car[CarNumber].DeformColliders.Count > 0)
            {
                // the colider updates calculate a new center of mass for the car, which is a side-effect we don't want
                Vector3 oldCOM = Car[CarNumber].cRigidbody.centerOfMass;

                for (int i = 0; i < Car[CarNumber].DeformColliders.Count; i++)
                {
                    // have to create new meshes for the colliders as you can't move the verticies of the colliders for some reason

                    Mesh oldMesh = Car[CarNumber].DeformColliders[i].sharedMesh;
                    Mesh mesh = new Mesh();
                    mesh.MarkDynamic();

                    // The new mesh starts from the collider's current vertices, not its starting
                    // ones, so collider damage builds up the same way as the visible damage.
                    mesh.vertices = Car[CarNumber].DeformColliders[i].sharedMesh.vertices;
                    mesh.triangles = Car[CarNumber].DeformColliders[i].sharedMesh.triangles;

                    DeformMesh(CarNumber, mesh,
                               Car[CarNumber].m_colliderData[i],
                               Car[CarNumber].DeformColliders[i].transform,
                               collisionPoint,
                               forceVector);

                    // Assigning a new sharedMesh makes the MeshCollider rebuild its physics shape
                    // from the deformed vertices.
                    Car[CarNumber].DeformColliders[i].sharedMesh = mesh;
                    // The mesh made by the previous hit is released; the shared asset is kept.
                    if(oldMesh != BaseCarBodyColliderMesh) Destroy(oldMesh);
                }

                // restore center of mass
                Car[CarNumber].cRigidbody.centerOfMass = oldCOM;
            }

			forceVector = forceVector * 0.5f;
		}
	}

    void UpdatePlatformVariables()
    {
        PlatformAndroid = Application.platform == RuntimePlatform.Android;
        PlatformIOS = Application.platform == RuntimePlatform.IPhonePlayer;
    }

	void UpdateResolutionAspect()
	{
		ResolutionAspect = Helpers.GetResolutionAspect();
	}

    /// <summary>
    /// Creates the camera that draws only the Interface layer. It clears depth only, so the 3D
    /// scene stays visible underneath, and it is orthographic with size 10.
    /// </summary>
    public static void InstantiateInterfaceCamera()
    {
        GameObject InterfaceCameraObject = new GameObject("InterfaceCamera");
        InterfaceCamera = InterfaceCameraObject.AddComponent<Camera>();
        InterfaceCamera.clearFlags = CameraClearFlags.Depth;
        InterfaceCamera.cullingMask = Helpers.GetLayerCullingMask("Interface");
        InterfaceCamera.orthographic = true;
        InterfaceCamera.orthographicSize = 10f;
        InterfaceCamera.nearClipPlane = 1f;
        InterfaceCamera.farClipPlane = 1000f;
    }
	
	// Touch control
	
	public static Vector2 TouchPosition = new Vector2(0f, 0f);
	public static Vector2 Touch2Position = new Vector2(0f, 0f);
    /// <summary>
    /// Stores up to two touches in normalized screen coordinates from 0 to 1, with the origin at
    /// the bottom left; a touch that is absent becomes (0, 0). Example: a touch at pixel (640, 360)
    /// on a 1280 by 720 screen gives (0.5, 0.5).
    /// </summary>
    public static void UpdateTouchPosition()
    {
        bool touch0 = Input.touchCount >= 1;
        bool touch1 = Input.touchCount > 1;
        Vector2 ScreenSize = new Vector2(Screen.width, Screen.height);
        if (touch0)
        {
            Vector2 pos0 = Input.GetTouch(0).position;
            TouchPosition = new Vector2(pos0.x / ScreenSize.x, pos0.y / ScreenSize.y);
        }
        else
        {
            TouchPosition = new Vector2(0f, 0f);
        }

        if (touch1)
        {
            Vector2 pos1 = Input.GetTouch(1).position;
            Touch2Position = new Vector2(pos1.x / ScreenSize.x, pos1.y / ScreenSize.y);
        }
        else
        {
            Touch2Position = new Vector2(0f, 0f);
        }
    }
	
	// Camera
	void SetupCamera()
	{
		Camera.main.clearFlags = CameraClearFlags.Skybox;
		Camera.main.cullingMask = ~(1 << LayerMask.NameToLayer("Interface"));
        Camera.main.backgroundColor = new Color(128f / 255f, 196f / 255f, 255f / 255f, 0f / 255f);
        Camera.main.fieldOfView = 30;
		Camera.main.gameObject.AddComponent<AudioListener>();
				
		// The % applies to 42 / fieldOfView before the addition. With fieldOfView 30: 42 / 30 =
		// 1.4, 1.4 % 1 = 0.4, so the distance is 1.4 times the car's length.
		distance = Car0OriginalBounds.size.z * (1f + 42f / Camera.main.fieldOfView % 1f); 
		height = Car0OriginalBounds.size.y * 1.5f; 
		heightDamping = Car0OriginalBounds.size.y;	
	}
    /// <summary>
    /// Chase camera that eases its height, yaw and distance toward the car each frame, with the
    /// distance growing with the car's speed. In menu mode it sits closer, lower and to the side.
    /// It reads the car's rigidbody, so it is called only for the player car.
    /// </summary>
    void UpdateCamera(int CarNumber, bool MenuMode)
	{
        if (Car[CarNumber].cTransform != null)
        {
            float velocity = Time.deltaTime * 5f;
            
			Vector3 p = Car[CarNumber].cTransform.position;
			
            float wantedHeight = p.y + height;
            // Height eases at heightDamping per second, the car's height; yaw and distance ease at
            // a rate of 5 per second.
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
            float wantedRotationAngle = Car[CarNumber].cTransform.eulerAngles.y;
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, velocity);
			
			// Example: with a base distance of 6 and a speed of 20 m/s, the wanted distance is 6 +
			// 20 × 0.05 = 7.
			float wantedDistance = distance + (Car[CarNumber].cRigidbody.velocity.magnitude * distanceMultiplier);
			usedDistance = Mathf.Lerp(usedDistance, wantedDistance, velocity);
			if(!MenuMode)
			{
                transform.position = new Vector3(p.x, currentHeight, p.z) + (Quaternion.Euler(0f, currentRotationAngle, 0f) * new Vector3(0f, 0f, -usedDistance));
			}
			else
			{
				// Menu view: three quarters of the distance, half a car height lower, and offset
				// both behind and to the left in the car's yaw frame, which gives an angled view
				// of the car.
				float wantedDistance2 = usedDistance * 0.75f;
                transform.position = new Vector3(p.x, currentHeight - (Car0OriginalBounds.size.y * 0.5f), p.z) + (Quaternion.Euler(0f, currentRotationAngle, 0f) * new Vector3(0f, 0f, -wantedDistance2)) + (Quaternion.Euler(0f, currentRotationAngle, 0f) * new Vector3(-wantedDistance2, 0f, 0f));
			}
			// Aims at a point heightDamping, one car height, above the car's origin.
			transform.LookAt(p + new Vector3(0f, heightDamping, 0f));
        }
	}

    /// <summary>
    /// Places a transform on the terrain at p and tilts it to the mean of five terrain normals
    /// while keeping its yaw. Half of the height h is added above the hit point.
    /// forcedToGameObjectCenter adds the Helpers centering offset for the first child renderer. The
    /// four corners of tBounds give the extra normal samples; when tBounds is left at its default
    /// it is measured after the move.
    /// </summary>
    public static void SetTransformOnTerrain(Transform t, Vector3 p, float h = -1, bool forcedToGameObjectCenter = false, bool rotate = true, Bounds tBounds = default(Bounds))
    {
        // -1 means "measure the height"; 0 puts the pivot on the hit point, and a negative value
        // such as the bushes' -0.15 sinks it by half that amount.
        if (h == -1f)
        {
            h = Helpers.GetSummaryBoundsOfAllObjectRenderers(t, true).size.y;
        }
        Vector3 vertical = forcedToGameObjectCenter ? Helpers.GetGameObjectAddPositionForCentering(t, t.GetComponentInChildren<Renderer>().bounds) : Vector3.zero;

        RaycastHit hit = GetTerrainRaycastHitAtPoint(p);
        // A point outside the terrain square gives a default hit, whose point is the origin, so
        // the object lands at X = 0, Z = 0.
        t.position = GetVector3WithTerrainHeight(hit, (h) * 0.5f) + vertical;

        // A bounds equal to default(Bounds), zero size at the origin, counts as not passed.
        if (tBounds == default(Bounds))
        {
            tBounds = Helpers.GetSummaryBoundsOfAllObjectRenderers(t, true);
        }
        Vector3 terrainTilt = Vector3.zero;
        Vector3 p1 = tBounds.center + new Vector3(tBounds.extents.x, 0f, -tBounds.extents.z);
        Vector3 p2 = tBounds.center + new Vector3(-tBounds.extents.x, 0f, tBounds.extents.z);
        RaycastHit hit1 = GetTerrainRaycastHitAtPoint(p1);
        RaycastHit hit2 = GetTerrainRaycastHitAtPoint(p2);
        Vector3 p3 = tBounds.center + new Vector3(-tBounds.extents.x, 0f, -tBounds.extents.z);
        Vector3 p4 = tBounds.center + new Vector3(tBounds.extents.x, 0f, tBounds.extents.z);
        RaycastHit hit3 = GetTerrainRaycastHitAtPoint(p3);
        RaycastHit hit4 = GetTerrainRaycastHitAtPoint(p4);

        // The sum of the five normals times 0.2 is their mean; the rotation from world up to that
        // mean supplies the pitch and roll.
        terrainTilt = Quaternion.FromToRotation(Vector3.up, ((hit.normal + hit2.normal + hit1.normal + hit3.normal + hit4.normal) * 0.2f)).eulerAngles;

        // Yaw is read first and written back, so only pitch and roll follow the ground.
        float yaw = t.eulerAngles.y;
        t.eulerAngles = new Vector3(terrainTilt.x, yaw, terrainTilt.z);
    }

    /// <summary>
    /// Builds a flat shadow plane 1.3125 times the car's world width and length, with
    /// ShadowMaterial, as a child of the car. ShadowMaterial must already be loaded, as Start does
    /// before creating cars. The vertex array is kept in shadowMeshVertices so UpdateCarShadow can
    /// drape it on the terrain every frame.
    /// </summary>
    public static void InstantiateCarShadow(int CarNumber)
    {
        Vector3 CarOriginalWorldSize = Helpers.GetSummaryBoundsOfAllObjectRenderers(Car[CarNumber].cTransform, true).size;

        Car[CarNumber].shadow = new GameObject("Shadow").transform;
        Car[CarNumber].shadowMeshFilter = Car[CarNumber].shadow.gameObject.AddComponent<MeshFilter>();
        Car[CarNumber].shadow.gameObject.AddComponent<MeshRenderer>();

        int shadowMeshFilterVerticesValue = 2;
        Car[CarNumber].shadowMesh = Helpers.InstantiatePlaneMesh(CarOriginalWorldSize.x * 1.3125f, CarOriginalWorldSize.z * 1.3125f, shadowMeshFilterVerticesValue, shadowMeshFilterVerticesValue, Helpers.AnchorPoint.Center);
        
        Car[CarNumber].shadowMeshVertices = Car[CarNumber].shadowMesh.vertices;
        
        Car[CarNumber].shadowMeshFilter.sharedMesh = Car[CarNumber].shadowMesh;
        
        Car[CarNumber].shadow.renderer.sharedMaterial = ShadowMaterial;
        Car[CarNumber].shadow.parent = Car[CarNumber].cTransform;
    }

	void ShadersLoad()
	{
		InterfaceTextureShader = Shader.Find("InterfaceTexture");
		InterfaceTextureShadowedShader = Shader.Find("InterfaceTextureShadowed");
		InterfaceTextShader = Shader.Find("InterfaceText");
	}

	/// <summary>
	/// Builds one round patch of grass blades and merges it into a single mesh with GrassMaterial.
	/// Blades sit on a GrassRowCount by GrassRowCount grid with spacing offsetMultiplier, each
	/// jittered by up to half a spacing and given a random yaw. BaseGrass and GrassMaterial must be
	/// loaded first. Example: 9 rows with spacing 16 / 9 ≈ 1.78 give a radius of 8.
	/// </summary>
	public static GameObject GetBaseGrassBatch(int GrassRowCount, float BaseWidth, float offsetMultiplier)
	{
		GameObject BaseGrassBatch = new GameObject("BaseGrassBatch");
		
		Transform BaseGrassBatchTransform = BaseGrassBatch.transform;
		float RowCountHalf = GrassRowCount * 0.5f;
		float Radius = offsetMultiplier * RowCountHalf;
		// Shifting by the radius on X and Z moves the grid so that it lies around the origin.
		Vector3 CenterOffset = new Vector3(Radius, 0f, Radius);
		
		float JitterHalf = offsetMultiplier * 0.5f;
		
		for(int h = 0; h < GrassRowCount; h++)
		{
			for(int i = 0; i < GrassRowCount; i++)
			{
				float x = i * offsetMultiplier;
				float z = h * offsetMultiplier;
				
				float xJitter = UnityEngine.Random.Range(-JitterHalf, JitterHalf);
				float zJitter = UnityEngine.Random.Range(-JitterHalf, JitterHalf);
		
				Vector3 p = new Vector3(x + xJitter, 0f, z + zJitter);
		
				Vector3 p2 = p - CenterOffset;
		
				// Only points inside a circle of this radius become blades, so the patch is round
				// rather than square.
				if(Vector2.Distance(new Vector2(p2.x, p2.z), Vector2.zero) <= Radius)
				{
                    
                    Transform GrassTransform = (Instantiate(BaseGrass) as GameObject).transform;
					GrassTransform.position = p2;
					float ry = UnityEngine.Random.Range(0f, 360f);
					GrassTransform.eulerAngles = new Vector3(0f, ry, 0f);
					GrassTransform.parent = BaseGrassBatchTransform;
                }
			}
        }
		
	    Helpers.CombineChildren(BaseGrassBatchTransform, GrassMaterial);
		return BaseGrassBatch;
	}
	

	/// <summary>
	/// Covers the terrain with grass batch instances, one per 16-unit cell where the ground is flat
	/// enough: 768 / 16 gives 48 by 48 cells. Each cell picks one of two colours at random,
	/// registers an imposter, and is set on the terrain, turned to the slope at its centre, with a
	/// random yaw. The two colour materials get wind and flattening parameters that Update later
	/// feeds with the player car's position. The terrain collider must already exist, because every
	/// cell raycasts it.
	/// </summary>
	void InstantiateGrass()
	{
		Transform gbo = new GameObject("Grass").transform;
		Transform gbo1 = new GameObject("Grass1").transform;
		Transform gbo2 = new GameObject("Grass2").transform;
		
		// One grass material is loaded and copied twice, so each colour has its own instance with
		// its own parameters.
		GrassMaterial = Resources.Load("Materials/Grass") as Material;
		
		GrassColor1Material = Instantiate(GrassMaterial) as Material;
		GrassColor1Material.color = GrassColor1;
        GrassColor2Material = Instantiate(GrassMaterial) as Material;
        GrassColor2Material.color = GrassColor2;

		GrassColor1Material.SetFloat("WindForce", GrassWindForce);
        GrassColor2Material.SetFloat("WindForce", GrassWindForce);
        GrassColor1Material.SetFloat("FlatteningMultiplier", GrassFlatteningMultiplier);
        GrassColor2Material.SetFloat("FlatteningMultiplier", GrassFlatteningMultiplier);
		GrassColor1Material.SetFloat("WindDistance", GrassLodDistance * 0.5f);
		GrassColor2Material.SetFloat("WindDistance", GrassLodDistance * 0.5f);
	
		bool instantiateGrass = false;
		if(instantiateGrass)
		{
			BaseGrass = Resources.Load("Meshes/Grass") as GameObject;
			Vector3 GrassSize = BaseGrass.GetComponent<MeshFilter>().sharedMesh.bounds.size;
			BaseGrassWidth = GrassSize.x;
			BaseGrassHeight = GrassSize.y;

			float BaseGrassStep = BaseGrassBatchSetWidth / BaseGrassBatchRowCount;
			GameObject BaseGrassBatch1 = GetBaseGrassBatch(BaseGrassBatchRowCount, BaseWidth: BaseGrassWidth, offsetMultiplier: BaseGrassStep);
			
			Helpers.MeshToFile(BaseGrassBatch1.GetComponent<MeshFilter>(), "Assets/Resources/Meshes/GrassBatch.obj", "GrassBatch");
			Destroy(BaseGrassBatch1);
		}
		
        // Template instance of the grass imposter prefab. Child 0 takes the near material and
        // child 1 the far material, and its bounds are used for every cell's placement. The
        // template is destroyed at the end.
        GameObject GrassBatch = Instantiate(Resources.Load("Prefabs/Imposters/GrassBatch_Imposter")) as GameObject;
		Material Grass1Material = Instantiate(GrassBatch.transform.GetChild(1).renderer.material) as Material; // (Color)
        // The far materials get the colours at half strength; multiplying a Color also halves its
        // alpha.
        Grass1Material.color = GrassColor1 * 0.5f;
		Material Grass2Material = Instantiate(GrassBatch.transform.GetChild(1).renderer.material) as Material; // (Color)
        Grass2Material.color = GrassColor2 * 0.5f;

		Bounds GrassBatchBounds = Helpers.GetSummaryBoundsOfAllObjectRenderers(GrassBatch.transform, true);

        BaseGrassBatchMesh = GrassBatch.GetComponentInChildren<MeshFilter>().sharedMesh;
		Vector3 GrassSize1 = BaseGrassBatchMesh.bounds.size;
		BaseGrassHeight = GrassSize1.y;
		
		// Create patterns of random grass-sets:
		float BaseGrassBatchSetWidthHalf = BaseGrassBatchSetWidth * 0.5f;
		
		Vector3 TSH = new Vector3(TerrainSizeHalf, 0f, TerrainSizeHalf);
		
		BaseGrassHeightHalf = BaseGrassHeight * 0.5f;
		
		// CeilToInt still covers the whole terrain when its size is not a multiple of the cell
		// width.
		int GrassCellsCount = Mathf.CeilToInt(TerrainSize / BaseGrassBatchSetWidth);
		
		for(int h = 0; h < GrassCellsCount; h++)
		{
			for(int i = 0; i < GrassCellsCount; i++)
			{
				// One random value shifts both X and Z, so each cell moves along its diagonal by
				// up to a quarter of the cell width (±4 units).
				float Jitter = UnityEngine.Random.Range(-0.5f, 0.5f) * BaseGrassBatchSetWidthHalf;
				
				// Before jitter, cell centres run from 8 to 760 and, after subtracting half the
				// terrain, from -376 to 376.
				Vector3 p = new Vector3((i + 0.5f) * BaseGrassBatchSetWidth + Jitter, 0f, (h + 0.5f) * BaseGrassBatchSetWidth + Jitter) - TSH;
				RaycastHit hitp = GetTerrainRaycastHitAtPoint(p);
				Quaternion hitpRotation = GetTerrainRaycastHitRotationAtPoint(hitp);
				float Angle = UnityEngine.Random.Range(0f, 360f);
				
				// The four corners of the cell, turned with the slope at its centre, are sampled
				// for their normals.
				Vector3 p1 = p + (hitpRotation * new Vector3(BaseGrassBatchSetWidthHalf, 0f, -BaseGrassBatchSetWidthHalf));
				Vector3 p2 = p + (hitpRotation * new Vector3(-BaseGrassBatchSetWidthHalf, 0f, BaseGrassBatchSetWidthHalf));
				RaycastHit hit1 = GetTerrainRaycastHitAtPoint(p1);
				RaycastHit hit2 = GetTerrainRaycastHitAtPoint(p2);
				Vector3 p3 = p + (hitpRotation * new Vector3(BaseGrassBatchSetWidthHalf, 0f, BaseGrassBatchSetWidthHalf));
				Vector3 p4 = p + (hitpRotation * new Vector3(-BaseGrassBatchSetWidthHalf, 0f, -BaseGrassBatchSetWidthHalf));
				RaycastHit hit3 = GetTerrainRaycastHitAtPoint(p3);
				RaycastHit hit4 = GetTerrainRaycastHitAtPoint(p4);
				
				int GrassNumber = UnityEngine.Random.Range(0, 2);
				
				// Grass2 if 0
				// Grass1 if 1
				
				float NormalTolerance = 0.125f;
				// A cell counts as flat only when all six pairs of the four corner normals differ
				// by less than 0.125; any other cell gets no grass.
				bool Flat = Vector3.Distance(hit2.normal, hit3.normal) < NormalTolerance && Vector3.Distance(hit3.normal, hit1.normal) < NormalTolerance && Vector3.Distance(hit1.normal, hit4.normal) < NormalTolerance && Vector3.Distance(hit4.normal, hit2.normal) < NormalTolerance && Vector3.Distance(hit2.normal, hit1.normal) < NormalTolerance && Vector3.Distance(hit4.normal, hit3.normal) < NormalTolerance;
                 
				if(Flat)
				{
					Transform t = (Instantiate(GrassBatch) as GameObject).transform;
					
					// Registered before placement. The imposter lists hold references, so
					// UpdateImposter sees the later move.
					AddImposter(t, GrassLodDistance, (GrassNumber == 0) ? ImpostersClasses.Grass2 : ImpostersClasses.Grass1, false);
					
					// Height 0 puts the pivot on the ground. The tilt set here is then replaced by
					// the centre normal's rotation plus a random yaw.
					SetTransformOnTerrain(t, p, 0f, false, false, GrassBatchBounds);
					
					t.rotation = hitpRotation;
					t.Rotate(Vector3.up, Angle, Space.Self);
					
					if(GrassNumber == 0)
					{
						// A draw of 0 gives Grass2 and 1 gives Grass1, matching the imposter kind
						// registered above.
						t.parent = gbo2;
						t.GetChild(0).renderer.sharedMaterial = GrassColor2Material;
						t.GetChild(1).renderer.sharedMaterial = Grass2Material;
					}
					else
					{
						t.parent = gbo1;
						t.GetChild(0).renderer.sharedMaterial = GrassColor1Material;
						t.GetChild(1).renderer.sharedMaterial = Grass1Material;
					}
				}
			}
		}
		
		gbo1.parent = gbo;
		gbo2.parent = gbo;
		
		DestroyImmediate(GrassBatch);
	}

	/// <summary>
	/// Creates the 5 by 5 checkpoint marker with CheckPointMaterial, its mesh turned by (-90, 0,
	/// 180). It is parked 768 units below the origin until UpdateCarInput moves it to the player's
	/// next checkpoint. CheckPointMaterial must be loaded first.
	/// </summary>
	Transform InstantiateCheckPoint()
	{
		Transform cp = new GameObject("CheckPoint").transform;
		MeshFilter mf = cp.gameObject.AddComponent<MeshFilter>();
		cp.gameObject.AddComponent<MeshRenderer>();
		
		mf.sharedMesh = Helpers.InstantiatePlaneMesh(5f, 5f, 1, 1, Helpers.AnchorPoint.Center);
		Helpers.RotateMesh(mf.sharedMesh, Quaternion.Euler(new Vector3(-90f, 0f, 180f)));
		
		cp.renderer.material = CheckPointMaterial;
		
		cp.position = new Vector3(0f, -TerrainSize, 0f);
		
		return cp;
	}
	

	
	public static Material CheckPointMaterial;
	/// <summary>
	/// Creates a car and appends it to Car. With userInput true it builds the full physics car:
	/// body mesh and convex collider, a 1380 kg rigidbody, control, visuals and sound components,
	/// engine and skid audio, a checkpoint marker, four wheels from CarWheelPrefab, damage data and
	/// per-car tree and animal colliders. With false it swaps the object for the CarImposter
	/// prefab, gives its Lod_0 a kinematic rigidbody and convex collider, and registers it as an
	/// imposter. Both kinds get a shadow. The meshes, prefabs, sounds and materials loaded in Start
	/// must already exist.
	/// </summary>
	void InstantiateCar(string name, Material m, bool userInput)
	{
		CarClass carClass = new CarClass();
		carClass.cTransform = new GameObject(name).transform;
        carClass.cExternalInput = !userInput;
        if (!carClass.cExternalInput)
        {
            carClass.CarBody = new GameObject("Body").transform;
            carClass.CarBody.parent = carClass.cTransform;
            carClass.CarBody.gameObject.AddComponent<MeshRenderer>();
            carClass.CarBody.localPosition = new Vector3(0f, 0.95f, 0f);
            MeshFilter mf = carClass.CarBody.gameObject.AddComponent<MeshFilter>();
            mf.sharedMesh = BaseCarBodyMesh;
            carClass.CarBody.renderer.sharedMaterial = m;

            // Bounds are measured while only the body exists; the wheels are added later, so the
            // audio distances follow the body's length.
            Vector3 CarOriginalWorldSize = Helpers.GetSummaryBoundsOfAllObjectRenderers(carClass.cTransform, true).size;
            GameObject CarObject = carClass.cTransform.gameObject;
            carClass.cRigidbody = carClass.cTransform.gameObject.AddComponent<Rigidbody>();
            carClass.cRigidbody.mass = 1380f;
            carClass.cRigidbody.drag = 0f;
            carClass.cRigidbody.angularDrag = 0.05f;
            carClass.cRigidbody.useGravity = true;
            carClass.cRigidbody.isKinematic = false;
            carClass.cRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

            MeshCollider ccl = carClass.CarBody.gameObject.AddComponent<MeshCollider>();
            ccl.sharedMesh = BaseCarBodyColliderMesh;
            ccl.convex = true;

            carClass.cControl = CarObject.AddComponent<CarControl>();
            carClass.cControl.readUserInput = userInput;
            // Car.Count before the Add further down is the index this car is about to take.
            carClass.cControl.CarNumber = Car.Count;

            carClass.cVisuals = CarObject.AddComponent<CarVisuals>();
            carClass.cVisuals.CarNumber = Car.Count;

            carClass.cSound = CarObject.AddComponent<CarSound>();
            carClass.cSound.CarNumber = Car.Count;
            carClass.cSound.BodyImpactAudio = CarImpactSound;

            Transform CarAudio = new GameObject("CarAudio").transform;
            CarAudio.parent = carClass.cTransform;

            Transform Engine = new GameObject("Engine").transform;
            Engine.parent = CarAudio;
            carClass.cSound.EngineAudio = Engine.gameObject.AddComponent<AudioSource>();
            carClass.cSound.EngineAudio.clip = CarEngineSound;
            carClass.cSound.EngineAudio.rolloffMode = AudioRolloffMode.Logarithmic;
            // Engine sound is at full volume within a quarter of the body's length and falls off
            // logarithmically out to 100 units; the skid sound uses an eighth of the length.
            carClass.cSound.EngineAudio.minDistance = (CarOriginalWorldSize.z * 0.25f);
            carClass.cSound.EngineAudio.maxDistance = 100f;
            carClass.cSound.EngineAudio.playOnAwake = false;
            carClass.cSound.EngineAudio.loop = true;
            carClass.cSound.EngineAudio.dopplerLevel = 0f;

            Transform Skid = new GameObject("Skid").transform;
            Skid.parent = CarAudio;
            carClass.cSound.SkidAudio = Skid.gameObject.AddComponent<AudioSource>();
            carClass.cSound.SkidAudio.clip = CarSkidSound;
            carClass.cSound.SkidAudio.rolloffMode = AudioRolloffMode.Logarithmic;
            carClass.cSound.SkidAudio.minDistance = (CarOriginalWorldSize.z * 0.125f);
            carClass.cSound.SkidAudio.maxDistance = 100f;
            carClass.cSound.SkidAudio.playOnAwake = false;
            carClass.cSound.SkidAudio.loop = false;
            carClass.cSound.SkidAudio.dopplerLevel = 0f;

            // Car's next check point
            carClass.CarNextCheckPointTransform = InstantiateCheckPoint();
        }

        bool uniteWheels = false;
		
		if(!carClass.cExternalInput)
		{
			carClass.cCarWheel = new List<CarWheel>();
			// Wheel offsets in the car's local frame: x is half the track width, y the wheel
			// height, zf and zr the front and rear axles. The right wheels mirror x.
			float x = -0.9309998f;
			float y = 0.3299999f;
			float zf = 1.241936f;
			float zr = -1.380226f;
			
			float bz = 0.2480011f;
			
			for(int i = 0; i < 4; i++)
			{
				carClass.Wheel[i] = (Instantiate(CarWheelPrefab) as GameObject).transform;
				carClass.Wheel[i].parent = carClass.cTransform;
				carClass.Brake[i] = carClass.Wheel[i].FindChild("Brake"); // Determines visual wheel steering visualisation
				carClass.Tire[i] = carClass.Brake[i].FindChild("Tire"); // Determines visual wheel steering visualisation
				
				WheelCollider wc = null;
				JointSpring suspensionSpringLocal = new JointSpring();
				CarWheel cw = null;
				
				if(!carClass.cExternalInput)
				{
					wc = carClass.Wheel[i].GetComponent<WheelCollider>();
					suspensionSpringLocal = wc.suspensionSpring;
					cw = carClass.Wheel[i].GetComponent<CarWheel>();
					wc.enabled = true;
					cw.enabled = true;
				}
				
				// The front suspension is stiffer, and the front wheels have a larger sideways
				// force factor than the rear ones (1.05 against 0.95).
				float frontSpring = 10000f;
				float frontDamper = 600f;
				
				float rearSpring = 8300f;
				float rearDamper = 492f;
				
				float frontSidewaysForceFactor = 1.05f;
				float rearSidewaysForceFactor = 0.95f;
				
				float BrakePositionXLocal = 0f;
				float WheelRotationLocal = 0f;
				
				Vector3 PositionLocal = Vector3.zero;
				string Name = string.Empty;
				
				if(i == 0)
				{
					Name = "FL";
					PositionLocal = new Vector3(x, y, zf);
					// Left wheels turn their Brake child 180 degrees and shift it by +bz; right
					// wheels keep 0 degrees and shift it by -bz.
					WheelRotationLocal = 180f;
					if(!carClass.cExternalInput)
					{
						suspensionSpringLocal.spring = frontSpring;
						suspensionSpringLocal.damper = frontDamper;
						cw.sidewaysForceFactor = frontSidewaysForceFactor;
					}
					BrakePositionXLocal = bz;
				}
				else if(i == 1)
				{
					Name = "FR";
					PositionLocal = new Vector3(-x, y, zf);
					WheelRotationLocal = 0f;
					if(!carClass.cExternalInput)
					{
						suspensionSpringLocal.spring = frontSpring;
						suspensionSpringLocal.damper = frontDamper;
						cw.sidewaysForceFactor = frontSidewaysForceFactor;
					}
					BrakePositionXLocal = -bz;
				}
				else if(i == 2)
				{
					Name = "RL";
					PositionLocal = new Vector3(x, y, zr);
					WheelRotationLocal = 180f;
					if(!carClass.cExternalInput)
					{
						suspensionSpringLocal.spring = rearSpring;
						suspensionSpringLocal.damper = rearDamper;
                        cw.sidewaysForceFactor = rearSidewaysForceFactor;
					}
					BrakePositionXLocal = bz;
				}
				else if(i == 3)
				{
					Name = "RR";
					PositionLocal = new Vector3(-x, y, zr);
					WheelRotationLocal = 0f;
					if(!carClass.cExternalInput)
					{
						suspensionSpringLocal.spring = rearSpring;
						suspensionSpringLocal.damper = rearDamper;
                        cw.sidewaysForceFactor = rearSidewaysForceFactor;
					}
					BrakePositionXLocal = -bz;
				}
				
				carClass.Wheel[i].name = "Wheel" + Name;
				// The car root is still at the world origin with no rotation, so this world
				// position equals the local offset.
				carClass.Wheel[i].position = PositionLocal;
				carClass.Brake[i].localEulerAngles = new Vector3(0f, WheelRotationLocal, 0f);
				carClass.Brake[i].localPosition = new Vector3(BrakePositionXLocal, carClass.Brake[i].localPosition.y, carClass.Brake[i].localPosition.z);
				carClass.Brake[i].name = "Brake";
                carClass.Tire[i].name = "Tire";
                carClass.Tire[i].renderer.sharedMaterial = m;
				
				if(!carClass.cExternalInput)
				{
					// JointSpring is a struct, so the edited copy has to be written back for the
					// wheel collider to use it.
					wc.suspensionSpring = suspensionSpringLocal;
					carClass.cCarWheel.Add(carClass.Wheel[i].GetComponent<CarWheel>());
				}
			}
			
			if(uniteWheels)
			{
				// Unite car and wheels in one mesh
				List<Transform> CarParts = new List<Transform>();
				CarParts.Add(carClass.CarBody);
				// COLLIDERS ARE NOT RENDERERED
				for(int i = 0; i < carClass.Tire.Length; i++) {CarParts.Add(carClass.Tire[i]);}
				Helpers.CombineChildren(CarParts, carClass.CarBody.renderer.material);
				MeshFilter mfb = carClass.CarBody.GetComponentInChildren<MeshFilter>();
				Vector3[] VerticesOld = mfb.mesh.vertices;
				Vector3 CBodyLocalPosition = new Vector3(0f, 0.95f, 0f);
				for(int i = 0; i < VerticesOld.Length; i++)
				{
					VerticesOld[i] = VerticesOld[i] - CBodyLocalPosition;
				}
				mfb.mesh.vertices = VerticesOld;
				Helpers.MeshToFile(mfb, "Assets/Resources/Meshes/Cars/Car.obj", "Car");
			}
		}
		else
		{
			// Opponent: the empty object made above is swapped for an instance of the imposter
			// prefab, keeping the name.
			string p_Name = carClass.cTransform.name;
			
			Destroy(carClass.cTransform.gameObject);
            carClass.cTransform = (Instantiate(CarImposter) as GameObject).transform;
            carClass.cTransform.name = p_Name;
			Transform Lod0 = carClass.cTransform.FindChild("Lod_0");
			// Kinematic, so physics does not move the opponent; UpdateCarInput sets its position
			// directly.
			Rigidbody crb = Lod0.gameObject.AddComponent<Rigidbody>();
			crb.isKinematic = true;
			crb.useGravity = false;
			crb.useConeFriction = false;
			MeshCollider ccld = Lod0.gameObject.AddComponent<MeshCollider>();
			ccld.sharedMesh = BaseCarBodyColliderMesh;
			ccld.convex = true;
            Lod0.renderer.sharedMaterial = m;
            AddImposter(carClass.cTransform, CarLodDistance, ImpostersClasses.Car, false);
		}
		
		// Add to list
		Car.Add(carClass);
		// Instantiate shadow under the Car parameters
        InstantiateCarShadow(Car.Count - 1);

        // Damage and collider setup index Car, so they run after the Add.
        if (!carClass.cExternalInput)
        {
            InitCarDamage(Car.Count - 1);
		
            // Squares
            // Trees
            CarSquareNumber.Add(-1);
            // The -1 entries differ from any real square, so the first Race frame rebuilds the
            // car's tree and animal neighbour lists.
            LastCarSquareNumber.Add(-1);
            TreesNumbersInCarSquares.Add(new List<int>());
            InstantiateTreeCollider(Car.Count - 1);
            // Animals
            AnimalsNumbersInCarSquares.Add(new List<int>());
            InstantiateAnimalCollider(Car.Count - 1);
        }
    }

	void SoundsLoad()
	{
        CarEngineSound = Resources.Load("Sounds/CarEngine") as AudioClip;
        CarSkidSound = Resources.Load("Sounds/CarSkid") as AudioClip;
        CarImpactSound = Resources.Load("Sounds/CarImpact") as AudioClip;
		
        CheckPointSound = Resources.Load("Sounds/CheckPoint1") as AudioClip;
        CheckPoint2Sound = Resources.Load("Sounds/CheckPoint2") as AudioClip;
	}

	/// <summary>
	/// Adds a looping music source at half volume to the main camera and starts it.
	/// </summary>
	void MusicLoad()
	{
		MusicSoundSource = Camera.main.gameObject.AddComponent<AudioSource>();
		MusicSound = Resources.Load("Sounds/Whimsy Groove") as AudioClip;
		MusicSoundSource.clip = MusicSound;
        MusicSoundSource.playOnAwake = false;
        MusicSoundSource.loop = true;
        MusicSoundSource.volume = 0.5f;
        MusicSoundSource.Play();
	}
	
	
	// Race
    
    public static float GetTileSize()
    {
        return TerrainSize * 0.25f;
    }

    /// <summary>
    /// Builds a random track. Up to 45 random knots inside the terrain margin are tried, each kept
    /// only if the turn from the previous segment is not too sharp, and the knots are passed to
    /// SplineTrailRenderer to build the mesh. The vertices are then centred on the origin,
    /// stretched on each axis to fill a 568 by 568 square, draped 0.9 above the terrain and
    /// coloured opaque white. The same Seed gives the same track, because Update reseeds the
    /// generator before any button handler calls this.
    /// </summary>
    GameObject GetRaceSpline()
    {
        GameObject RaceSpline = new GameObject("RaceSpline");
        RaceSpline.AddComponent<MeshFilter>();
        RaceSpline.AddComponent<MeshRenderer>();

        s = RaceSpline.AddComponent<SplineTrailRenderer>();
        List<Vector3> RaceSplineKnots = new List<Vector3>();
        // Knots lie between 100 and 668 on both axes before recentring.
        float SplineOffset = TerrainOffset * 2f;
        float SplineOffsetMax = TerrainSize - SplineOffset;

        for (int i = 0; i < RaceSplineKnotsBaseRowCount; i++)
        {
            float x1 = UnityEngine.Random.Range(SplineOffset, SplineOffsetMax);
            float z1 = UnityEngine.Random.Range(SplineOffset, SplineOffsetMax);
            Vector3 RaceSplineKnot = new Vector3(x1, 0f, z1);
            int ChoosingPoint = 1;
            if (RaceSplineKnots.Count > ChoosingPoint)
            {
                // Direction of the last stored segment and the direction to the candidate; the
                // rotation between them measures the turn.
                Vector3 preKnotSpline = RaceSplineKnots[RaceSplineKnots.Count - ChoosingPoint] - RaceSplineKnots[RaceSplineKnots.Count - ChoosingPoint - 1];
                Vector3 preKnotSplineNormalized = preKnotSpline.normalized;
                Vector3 KnotDelta = RaceSplineKnot - RaceSplineKnots[RaceSplineKnots.Count - ChoosingPoint];
                Quaternion rotateKnotDelta = Quaternion.FromToRotation(preKnotSplineNormalized, KnotDelta.normalized);
                // eulerAngles.y runs from 0 to 360, so only turns whose yaw falls above 157.5 in
                // that range are rejected.
                float angle = rotateKnotDelta.eulerAngles.y;
                if (angle <= RaceSplineMaxAngle)
                {
                    RaceSplineKnots.Add(RaceSplineKnot);
                }
            }
            else
            {
                RaceSplineKnots.Add(RaceSplineKnot);
            }
            // The first knot is stored twice.
            if (RaceSplineKnots.Count == 1)
            {
                RaceSplineKnots.Add(RaceSplineKnots[0]);
            }
            
        }
        // The last knot is stored twice as well.
        RaceSplineKnots.Add(RaceSplineKnots[RaceSplineKnots.Count - 1]);

        // Instantiate racespline
        s.Init();
        // After s.Init, SplineTrailRenderer builds its vertex list from the points added here.
        for (int i = 0; i < RaceSplineKnots.Count; i++)
        {
            s.AddPoint(new Vector3(RaceSplineKnots[i].x, 0f, RaceSplineKnots[i].z));
        }
        int VerticesCount = s.vertices.Count;

        // Bounding box of the generated vertices on X and Z.
        float MinX = Mathf.Infinity;
        float MinZ = Mathf.Infinity;
        float MaxX = Mathf.NegativeInfinity;
        float MaxZ = Mathf.NegativeInfinity;

        for (int i = 0; i < VerticesCount; i++)
        {
            float x = s.vertices[i].x;
            float z = s.vertices[i].z;
            if (x < MinX)
            {
                MinX = x;
            }
            if (z < MinZ)
            {
                MinZ = z;
            }

            if (x > MaxX)
            {
                MaxX = x;
            }
            if (z > MaxZ)
            {
                MaxZ = z;
            }
        }

        float ArrayHorizontalWidth = MaxX - MinX;
        float ArrayVerticalWidth = MaxZ - MinZ;
        // Target span: 768 minus two 100-unit margins, 568 units.
        float TerrainIndentX = TerrainSize - (SplineOffset * 2f);
        // Each axis gets its own factor, so the track fills the full span on both axes. Example:
        // vertices spanning X from 150 to 550 have width 400 and centre 350; the factor is 568 /
        // 400 = 1.42, so X = 550 maps to 200 × 1.42 = 284.
        float ArrayHorizontalWidthKoef = TerrainIndentX / ArrayHorizontalWidth;
        float ArrayVerticalWidthKoef = TerrainIndentX / ArrayVerticalWidth;

        float ArrayHorizontalCenter = MinX + (ArrayHorizontalWidth * 0.5f);
        float ArrayVerticalCenter = MinZ + (ArrayVerticalWidth * 0.5f);

        for (int i = 0; i < VerticesCount; i++)
        {
            s.vertices[i] -= new Vector3(ArrayHorizontalCenter, 0f, ArrayVerticalCenter);
            // Y is set to 0 here; the terrain height is added in the next loop.
            s.vertices[i] = new Vector3(s.vertices[i].x * ArrayHorizontalWidthKoef, 0f, s.vertices[i].z * ArrayVerticalWidthKoef);
        }

        for (int i = 0; i < VerticesCount; i++)
        {
            // Each vertex is placed 0.9 above the terrain at its own X and Z.
            RaceSplineVertices.Add(GetVector3WithTerrainHeight(s.vertices[i], RaceSplineHeightOffset));
            // Colour components above 1 are clamped when converted to Color32, so every vertex is
            // opaque white, the same value HideFarRaceSplineVertices uses for visible blocks.
            RaceSplineColors.Add(new Color(255f, 255f, 255f, 255f));
        }

        // s.vertices now refers to the shared RaceSplineVertices list.
        s.vertices = RaceSplineVertices;
        
        s.mesh.colors32 = RaceSplineColors.ToArray();
        s.mesh.MarkDynamic();

        s.mesh.vertices = s.vertices.ToArray();
        s.mesh.Optimize();
        s.mesh.RecalculateBounds();

        RaceSpline.renderer.material = RaceSplineMaterial;
        RaceSplineMiddlePoints = GetRaceSplineMiddlePointsList();

        return RaceSpline;
    }

    /// <summary>
    /// Replaces any previous track. It destroys the old object and clears the lists that the new
    /// build appends to, so two tracks never mix.
    /// </summary>
    void InstantiateRaceSpline()
    {
        if (RaceSplineTransform != null)
        {
            Destroy(RaceSplineTransform.gameObject);
            RaceSplineVertices.Clear();
            RaceSplineColors.Clear();
            RaceSplineMiddlePoints.Clear();
        }
        RaceSplineTransform = GetRaceSpline().transform;
    }
    /// <summary>
    /// Reduces the track mesh to a centre line: for each block of four vertices from index 0, the
    /// midpoint of the block's first two vertices, then the midpoint of the last two vertices as
    /// the end point. Example: 200 vertices give 50 block points plus 1, so 51 points.
    /// </summary>
    public static List<Vector3> GetRaceSplineMiddlePointsList()
    {
        List<Vector3> v = new List<Vector3>();

        for (int i = 0; i < RaceSplineVertices.Count; i += 4)
        {
            Vector3 p = new Vector3((RaceSplineVertices[i].x + RaceSplineVertices[i + 1].x) * 0.5f, (RaceSplineVertices[i].y + RaceSplineVertices[i + 1].y) * 0.5f, (RaceSplineVertices[i].z + RaceSplineVertices[i + 1].z) * 0.5f);
            v.Add(p);
        }
        int r1 = RaceSplineVertices.Count - 2;
        int r2 = RaceSplineVertices.Count - 1;
        Vector3 p1 = new Vector3((RaceSplineVertices[r1].x + RaceSplineVertices[r2].x) * 0.5f, (RaceSplineVertices[r1].y + RaceSplineVertices[r2].y) * 0.5f, (RaceSplineVertices[r1].z + RaceSplineVertices[r2].z) * 0.5f);
        v.Add(p1);
        return v;
    }
    /// <summary>
    /// Returns the indices of every second middle point (0, 2, 4 …), ordered from the nearest to
    /// the farthest from p. The distance and index lists are sorted together by a bubble sort, so
    /// the cost grows with the square of the point count. Equal distances keep their order, because
    /// only strictly greater neighbours are swapped.
    /// </summary>
    public static List<int> GetRaceSplineMiddlePointsSortedByDistance(Vector3 p)
	{
        List<float> DistList = new List<float>();
        for (int i = 0; i < RaceSplineMiddlePoints.Count; i += RaceSplinePointsApproximityStep)
        {
            float d = Vector3.Distance(p, RaceSplineMiddlePoints[i]);
            DistList.Add(d);
        }
        List<int> NumList = new List<int>();
        for (int i = 0; i < RaceSplineMiddlePoints.Count; i += RaceSplinePointsApproximityStep)
        {
            NumList.Add(i);
        }
        // Sorting
        float swap = -1f;
        int swap2 = -1;
        for (int i = 0; i < DistList.Count; i++)
        {
            for (int j = 0; j < DistList.Count - 1; j++)
            {
                if (DistList[j] > DistList[j + 1])
                {
                    swap = DistList[j + 1];
                    swap2 = NumList[j + 1];
                    DistList[j + 1] = DistList[j];
                    NumList[j + 1] = NumList[j];
                    DistList[j] = swap;
                    NumList[j] = swap2;
                }
            }
        }
        return NumList;
	}
    /// <summary>
    /// PointsCount picks a rank in the sorted list: 0 gives the nearest sampled point, 1 the second
    /// nearest. A rank at or beyond the list length throws.
    /// </summary>
    public static int GetNearestRaceSplinePoint(Vector3 p, int PointsCount)
    {
        return GetRaceSplineMiddlePointsSortedByDistance(p)[PointsCount];
    }
    /// <summary>
    /// Advances the car's checkpoint index by PointsCount, clamped to the last middle point.
    /// Example with step 6 on 51 points: -1 → 5 → 11 … → 47 → 50, and 50 then stays 50.
    /// </summary>
    public static int GetNextRaceSplinePoint(int CarNumber, int PointsCount)
    {
        return Mathf.Clamp(Car[CarNumber].CarNextCheckPoint + PointsCount, 0, RaceSplineMiddlePoints.Count - 1);
    }
    /// <summary>
    /// Scrolls the track texture by one unit per second in the negative direction. C# % keeps the
    /// sign, so the offset stays between -1 and 0.
    /// </summary>
    void UpdateRaceSpline()
    {
        RaceSplineMaterial.mainTextureOffset = new Vector2((RaceSplineMaterial.mainTextureOffset.x - Time.deltaTime) % 1, 0f);
    }


	/// <summary>
	/// Returns steering in x and separate forward and backward amounts in y and z, each from 0 to
	/// 1. The Horizontal and Vertical input axes are used when either is non-zero; otherwise the
	/// touch controls supply the values. Example: a touch value y of -0.6 gives forward 0 and
	/// backward 0.6.
	/// </summary>
	public static Vector3 GetCarInputData()
	{
        float userV = Input.GetAxis("Vertical");
        float userH = Input.GetAxis("Horizontal");
		
		float inputHorizontal = 0f;
		float inputForward = 0f;
		float inputBackward = 0f;
		
        if (userH != 0f || userV != 0f)
        {
			inputHorizontal = Helpers.sgnExtended(userH);
            inputForward = Mathf.Clamp(Helpers.sgnExtended(userV), 0f, 1f);
            inputBackward = -1f * Mathf.Clamp(Helpers.sgnExtended(userV), -1f, 0f);
        }
        else
        {
			Vector2 TouchInput = TouchControl.GetHVBasedOnTouch();
			inputHorizontal = TouchInput.x;
			inputForward = Mathf.Clamp(TouchInput.y, 0f, 1f);
			inputBackward = -1f * Mathf.Clamp(TouchInput.y, -1f, 0f);
		}
		
		return new Vector3(inputHorizontal, inputForward, inputBackward);
	}
	
	/// <summary>
	/// Adds a white directional light at half intensity, pitched 75 degrees, with no shadows and
	/// not lighting the Interface layer.
	/// </summary>
	void InstantiateSunLight()
	{
        GameObject SunLight = new GameObject("SunLight");
		SunLight.transform.eulerAngles = new Vector3(75f, 0f, 0f);
        Light l = SunLight.AddComponent<Light>();
		l.type = LightType.Directional;
		l.color = Color.white;
		l.intensity = 0.5f;
		l.shadows = LightShadows.None;
		l.cullingMask = ~(1 << LayerMask.NameToLayer("Interface"));
	}
	
	
	/// <summary>
	/// Encloses the play area in four invisible walls merged into one object with a kinematic
	/// rigidbody. Each wall is 668 wide (768 minus two 50-unit margins) and 22.5 high, centred
	/// 11.25 up and placed 334 from the origin on ±X and ±Z. A MeshCollider is added after merging,
	/// and the renderer is then destroyed.
	/// </summary>
	void InstantiateLocationLimitPlanes()
	{
		Transform LocationLimitPlanes = new GameObject("LocationLimitPlanes").transform;
		
		float LocationLimitPlanes_Height = TerrainMaxHeight + 20f;
		float LocationLimitPlanes_HeightHalf = LocationLimitPlanes_Height * 0.5f;
		float LocationLimitPlanes_Offset = TerrainSizeHalf - TerrainOffset;
		
		Mesh LimitPlaneMesh = Helpers.InstantiatePlaneMesh(TerrainSize - (TerrainOffset * 2f), LocationLimitPlanes_Height, 1, 1, Helpers.AnchorPoint.Center);
		
		GameObject LimitPlaneXL = new GameObject("LimitPlaneXLeft");
		MeshFilter LimitPlaneXLmf = LimitPlaneXL.AddComponent<MeshFilter>();
		LimitPlaneXLmf.sharedMesh = LimitPlaneMesh;
		LimitPlaneXL.transform.position = new Vector3(-LocationLimitPlanes_Offset, LocationLimitPlanes_HeightHalf, 0f);
		LimitPlaneXL.transform.eulerAngles = new Vector3(-90f, -90f, 0f);
		LimitPlaneXL.transform.parent = LocationLimitPlanes;
		
		GameObject LimitPlaneXR = new GameObject("LimitPlaneXRight");
		MeshFilter LimitPlaneXRmf = LimitPlaneXR.AddComponent<MeshFilter>();
		LimitPlaneXRmf.sharedMesh = LimitPlaneMesh;
		LimitPlaneXR.transform.position = new Vector3(LocationLimitPlanes_Offset, LocationLimitPlanes_HeightHalf, 0f);
		LimitPlaneXR.transform.eulerAngles = new Vector3(-90f, 90f, 0f);
		LimitPlaneXR.transform.parent = LocationLimitPlanes;
		
		GameObject LimitPlaneZB = new GameObject("LimitPlaneZBackward");
		MeshFilter LimitPlaneZBmf = LimitPlaneZB.AddComponent<MeshFilter>();
		LimitPlaneZBmf.sharedMesh = LimitPlaneMesh;
		LimitPlaneZB.transform.position = new Vector3(0f, LocationLimitPlanes_HeightHalf, -LocationLimitPlanes_Offset);
		LimitPlaneZB.transform.eulerAngles = new Vector3(-90f, 180f, 0f);
		LimitPlaneZB.transform.parent = LocationLimitPlanes;
		
		GameObject LimitPlaneZF = new GameObject("LimitPlaneZForward");
		MeshFilter LimitPlaneZFmf = LimitPlaneZF.AddComponent<MeshFilter>();
		LimitPlaneZFmf.sharedMesh = LimitPlaneMesh;
		LimitPlaneZF.transform.position = new Vector3(0f, LocationLimitPlanes_HeightHalf, LocationLimitPlanes_Offset);
		LimitPlaneZF.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
		LimitPlaneZF.transform.parent = LocationLimitPlanes;
		
		Helpers.CombineChildren(LocationLimitPlanes, null);
		
		LocationLimitPlanes.gameObject.AddComponent<MeshCollider>();
		Rigidbody LocationLimitPlanesRb = LocationLimitPlanes.gameObject.AddComponent<Rigidbody>();
		LocationLimitPlanesRb.isKinematic = true;
		Destroy(LocationLimitPlanes.renderer);
	}
	
	/// <summary>
	/// Gathers the Lod_1 parts of every imposter of kind ic and merges them, under a new object
	/// named n, into as few meshes as the vertex limit allows. The material is loaded under the
	/// same name from Materials/Imposters. c replaces its colour only when passed, because
	/// default(Color) is all zeros. Must run after every imposter of that kind exists.
	/// </summary>
	public static Transform BatchLods1 (string n, ImpostersClasses ic, float d, Color c = default(Color))
	{
		List<Transform> Lod1Transforms = new List<Transform>();
		
		for(int i = 0; i < ImpostersLod1.Count; i++) if(ImposterClass[i] == ic) Lod1Transforms.Add(ImpostersLod1[i].transform);
		
		Transform gbo = new GameObject(n).transform;
		
		Material Lod1Material = Resources.Load("Materials/Imposters/" + n) as Material;
		// The material's Distance is set 7.5 below the switch distance, for example 142.5 for
		// grass.
		Lod1Material.SetFloat("Distance", d - 7.5f);
		if(c != default(Color)) Lod1Material.color = c;
		BatchObjectParts(n, Lod1Transforms, gbo, Lod1Material);
		
		return gbo;
	}

	
	/// <summary>
	/// Counts one checkpoint per CheckpointsApproximityStep middle points plus one for the finish,
	/// and adds each step's straight distance to RaceSplineLength. Example: 51 middle points give i
	/// = 6, 12 … 48, eight steps, so 9 checkpoints. This matches the passes UpdateCarInput counts,
	/// from index -1 through 5, 11 … 47 and the clamped last point 50.
	/// </summary>
	void CalculateCheckPointsCount()
	{
		CheckPointsCount = 0;
		for(int i = CheckpointsApproximityStep; i < RaceSplineMiddlePoints.Count; i += CheckpointsApproximityStep)
		{
			RaceSplineLength += Vector3.Distance(RaceSplineMiddlePoints[i - CheckpointsApproximityStep], RaceSplineMiddlePoints[i]);
			CheckPointsCount += 1;
		}
		// Add finish
		CheckPointsCount += 1;
	}
	
	
	
    /// <summary>
    /// Snaps the camera's height, yaw and follow distance to the car's current values, so the
    /// easing in UpdateCamera starts from them and does not sweep in from an old position.
    /// </summary>
    void SetCameraToCar(int CarNumber)
    {
        transform.position = new Vector3(transform.position.x, Car[CarNumber].cTransform.position.y + height, transform.position.z);
        currentHeight = transform.position.y;
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, Car[CarNumber].cTransform.eulerAngles.y, transform.eulerAngles.z);
        currentRotationAngle = transform.eulerAngles.y;
        usedDistance = distance + (Car[CarNumber].cRigidbody.velocity.magnitude * distanceMultiplier);
    }
	
	/// <summary>
	/// Sets up a race. With NewRaceSpline it builds a track, counts checkpoints, updates the
	/// instruction and count texts and moves the finish flag. Either way it resets every car's race
	/// state, puts the player on middle point 1 and the opponent on point 0, both facing along the
	/// first segment, and snaps the camera. Needs at least two cars and two middle points.
	/// </summary>
	void InstantiateRace(bool NewRaceSpline)
	{
		if(NewRaceSpline)
		{
			// Instantiate RaceSpline
	        InstantiateRaceSpline();
            CalculateCheckPointsCount();
            InstructionLine[0] = "The Track has " + CheckPointsCount.ToString() + " Checkpoints";
            InterfaceHelpers.UpdateInterfaceTextTexture(InstructionLineTextPlane[0], InstructionLine[0], Color.white);
            InterfaceHelpers.UpdateInterfaceTextTexture(CheckpointsCountTextPlane, "/" + CheckPointsCount.ToString(), Color.white);
            CheckpointsCountTextPlane.tPlane.parent = CheckpointsWordTextPlane.tPlane;
            // The pole's centre goes half its height above the terrain at the last middle point.
            FinishFlag.position = GetVector3WithTerrainHeight(RaceSplineMiddlePoints[RaceSplineMiddlePoints.Count - 1], FinishFlagHeight * 0.5f);
		}
		
		for(int i = 0; i < Car.Count; i++)
		{
			// -1 on both makes the first UpdateCarInput call register the start at once.
			Car[i].CarNextCheckPoint = -1;
            Car[i].CarPassedCheckPointsCount = -1;
            Car[i].CarPassedCheckPointsLength = 0f;
            Car[i].CarPassedSeconds = 0;
		}
		
		Quaternion sR = Quaternion.LookRotation(RaceSplineMiddlePoints[1] - RaceSplineMiddlePoints[0]);
        // Rotation is cleared before placement so the terrain tilt is computed from a level car;
        // the track's yaw is then applied around the car's own up axis.
        Car[0].cTransform.eulerAngles = new Vector3(0f, 0f, 0f);
        SetTransformOnTerrain(Car[0].cTransform, RaceSplineMiddlePoints[1], Car0OriginalBounds.size.y, true, true, Car0OriginalBounds);
        Car[0].cTransform.Rotate(new Vector3(0f, 1f, 0f), sR.eulerAngles.y, Space.Self);
        // The opponent is placed with height 0 and then re-draped at half the player car's height,
        // the level UpdateCarInput keeps it at.
        SetTransformOnTerrain(Car[1].cTransform, RaceSplineMiddlePoints[0], 0f, true, false, Car0OriginalBounds);
        Car[1].cTransform.position = GetVector3WithTerrainHeight(Car[1].cTransform.position, Car0OriginalBounds.size.y * 0.5f);
        Car[1].cTransform.eulerAngles = new Vector3(0f, 0f, 0f);
        Car[1].cTransform.Rotate(new Vector3(0f, 1f, 0f), sR.eulerAngles.y, Space.Self);
        // Seeds the eased height with the placed height, so the opponent does not rise or drop at
        // the start.
        Car[1].CarTargetPositionY = Car[1].cTransform.position.y;
		
		// Camera
        SetCameraToCar(0);
        UpdateCamera(0, true);
        
        // Updates every imposter now, so the right detail levels show at the new camera position
        // straight away.
        UpdateImposters();
    }
	
	
	/// <summary>
	/// Builds the whole interface: the overlay camera, the shared quad mesh, the font cache, empty
	/// Alpha8 textures, the instruction and finish text lines, the fixed text planes, the touch
	/// controls, and the button quads with their textures. Text planes get their resolution and
	/// size here; Update positions and shows them each frame.
	/// </summary>
	void InstantiateInterface()
	{		
		// Interface camera
		InstantiateInterfaceCamera();
		
			// INTERFACE PLANE INSTANTIATE
			InterfacePlaneMesh = Helpers.InstantiatePlaneMesh(1f, 1f, 1, 1, Helpers.AnchorPoint.Center);
			Helpers.RotateMesh(InterfacePlaneMesh, Quaternion.Euler(new Vector3(-90f, 0f, 180f)));
		
		SymbolsLoad();
		
		// TEXTURE INSTANTIATE
			TextureAlpha8Base_64 = TextureHelpers.InstantiateTextureColorFilled(64, TextureFormat.Alpha8, new Color32(0, 0, 0, 0));
			TextureAlpha8Base_128 = TextureHelpers.InstantiateTextureColorFilled(128, TextureFormat.Alpha8, new Color32(0, 0, 0, 0));
			TextureAlpha8Base_256 = TextureHelpers.InstantiateTextureColorFilled(256, TextureFormat.Alpha8, new Color32(0, 0, 0, 0));
			TextureAlpha8Base_512 = TextureHelpers.InstantiateTextureColorFilled(512, TextureFormat.Alpha8, new Color32(0, 0, 0, 0));
			TextureAlpha8Base_1024 = TextureHelpers.InstantiateTextureColorFilled(1024, TextureFormat.Alpha8, new Color32(0, 0, 0, 0));
		
		// Инструкции
        InstructionLine.Add(string.Empty);
        InstructionLine.Add("You must pass each checkpoint to finish");
        InstructionLine.Add("Watch for the car chasing you");
        InstructionLine.Add("Go for the Best Time");
        for (int i = 0; i < InstructionLine.Count; i++)
        {
            InstructionLineTextPlane.Add(new TextPlane());
            InstructionLineTextPlane[i].tResolution = 1024;
            InstructionLineTextPlane[i].textAnchor = TextAnchor.MiddleCenter;
            InstructionLineTextPlane[i].tPlane = InterfaceHelpers.InstantiateInterfaceText("InstructionLine" + i.ToString(), InstructionLine[i], InstructionLineTextPlane[i], Color.white);
            InstructionLineTextPlanePosition.Add(Vector2.zero);
        }
		
        // Three finish lines: place, time and best time. The last one is also shown on the race
        // choosing screen.
        for (int i = 0; i < 3; i++)
        {
            FinishTextLine.Add(string.Empty);
            FinishTextLineTextPlane.Add(new TextPlane());
            FinishTextLineTextPlane[i].tResolution = 512;
            FinishTextLineTextPlane[i].textAnchor = TextAnchor.MiddleCenter;
            FinishTextLineTextPlane[i].tPlane = InterfaceHelpers.InstantiateInterfaceText("FinishTextLine" + i.ToString(), FinishTextLine[i], FinishTextLineTextPlane[i], Color.white);
            FinishTextLineTextPlanePosition.Add(Vector2.zero);
        }
        
        SeedTextPlane.tResolution = 128;
        CheckpointsWordTextPlane.tResolution = 256;
        CarCheckpointsCountTextPlane.tResolution = 64;
        CheckpointsCountTextPlane.tResolution = 128;
        CarTimerTextPlane.tResolution = 128;
        TrackNumberTextPlane.tResolution = 256;
        CarChooseTextPlane.tResolution = 512;
        RaceChooseTextPlane.tResolution = 512;
        GoProTextPlane.tResolution = 256;
        GoTextPlane.tResolution = 128;

        // Widths from resolution. Seed uses the big factor, 128 / 256 = 0.5; the others use the
        // small one, for example 256 / 1280 = 0.2 for the Checkpoints word and 64 / 1280 = 0.05
        // for the passed count.
        SeedTextPlane.tSize = TextPlaneSizeMultiplierBig * SeedTextPlane.tResolution;
        CheckpointsWordTextPlane.tSize = TextPlaneSizeMultiplierSmall * CheckpointsWordTextPlane.tResolution;
        CarTimerTextPlane.tSize = TextPlaneSizeMultiplierSmall * CarTimerTextPlane.tResolution;
        TrackNumberTextPlane.tSize = TextPlaneSizeMultiplierSmall * TrackNumberTextPlane.tResolution;
        CarCheckpointsCountTextPlane.tSize = TextPlaneSizeMultiplierSmall * CarCheckpointsCountTextPlane.tResolution;
        CheckpointsCountTextPlane.tSize = TextPlaneSizeMultiplierSmall * CheckpointsCountTextPlane.tResolution;
        CarChooseTextPlane.tSize = TextPlaneSizeMultiplierSmall * CarChooseTextPlane.tResolution;
        RaceChooseTextPlane.tSize = TextPlaneSizeMultiplierSmall * RaceChooseTextPlane.tResolution;
        // Go Pro and Go get fixed widths of 0.16 and 0.2.
        GoProTextPlane.tSize = 160f / 1000f;
        GoTextPlane.tSize = 200f / 1000f;
        
        
        SeedTextPlane.textAnchor = TextAnchor.MiddleCenter;
        SeedTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("SeedText", (Seed + 1).ToString(), SeedTextPlane, Color.white);
		
        CheckpointsWordTextPlane.textAnchor = TextAnchor.UpperLeft;
        CheckpointsWordTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("CheckpointsWordText", "Checkpoints", CheckpointsWordTextPlane, Color.white);
		
        CarCheckpointsCountTextPlane.textAnchor = TextAnchor.UpperRight;
        CarCheckpointsCountTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("CarCheckpointsCountText", string.Empty, CarCheckpointsCountTextPlane, Color.white);
        // The count texts are children of the Checkpoints word plane, so they are shown and hidden
        // with it, while their positions are still set separately each frame.
        CarCheckpointsCountTextPlane.tPlane.parent = CheckpointsWordTextPlane.tPlane;
		
        CheckpointsCountTextPlane.textAnchor = TextAnchor.UpperLeft;
        CheckpointsCountTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("CheckpointsCountText", string.Empty, CheckpointsCountTextPlane, Color.white);
        CheckpointsCountTextPlane.tPlane.parent = CheckpointsWordTextPlane.tPlane;
		
        CarTimerTextPlane.textAnchor = TextAnchor.UpperLeft;
        CarTimerTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("CarTimerText", "0:00", CarTimerTextPlane, Color.white);
		
        TrackNumberTextPlane.textAnchor = TextAnchor.UpperLeft;
        TrackNumberTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("TrackNumberText", "Track " + (Seed + 1).ToString(), TrackNumberTextPlane, Color.white);
		
		CarChooseTextPlane.textAnchor = TextAnchor.UpperLeft;
        CarChooseTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("CarChooseText", "Choose your car", CarChooseTextPlane, Color.white);
        
        RaceChooseTextPlane.textAnchor = TextAnchor.UpperLeft;
        RaceChooseTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("RaceChooseText", "Choose your course", RaceChooseTextPlane, Color.white);
        
        GoProTextPlane.textAnchor = TextAnchor.MiddleCenter;
        GoProTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("GoProText", "Go Pro", GoProTextPlane, Color.white);
        
        GoTextPlane.textAnchor = TextAnchor.MiddleCenter;
        GoTextPlane.tPlane = InterfaceHelpers.InstantiateInterfaceText("GoText", "Go", GoTextPlane, Color.white);

        TouchControl.InstantiateTouchControls();
		
		
		
		// PLANES INSTANTIATE
		
        PauseTexture = Resources.Load("Textures/PauseButton") as Texture2D;
		PlayTexture = Resources.Load("Textures/ContinueButton") as Texture2D;
		PauseButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("PauseButton").transform;
        PauseButtonTransform.renderer.material.mainTexture = PauseTexture;
		// All buttons share this half-transparent white tint. The Pause button switches its
		// texture to PlayTexture while paused.
		PauseButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
		
		RepeatTexture = Resources.Load("Textures/RepeatButton") as Texture2D;
        RepeatButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("RepeatButton").transform;
        RepeatButtonTransform.renderer.material.mainTexture = RepeatTexture;
		RepeatButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
		
		LeftTexture = Resources.Load("Textures/LeftButton") as Texture2D;
		LeftButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("LeftButton").transform;
        LeftButtonTransform.renderer.material.mainTexture = LeftTexture;
		LeftButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
		
		RightTexture = Resources.Load("Textures/RightButton") as Texture2D;
		RightButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("RightButton").transform;
        RightButtonTransform.renderer.material.mainTexture = RightTexture;
		RightButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
		
		HomeTexture = Resources.Load("Textures/HomeButton") as Texture2D;
		HomeButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("HomeButton").transform;
        HomeButtonTransform.renderer.material.mainTexture = HomeTexture;
		HomeButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
		
		RacePlayTexture = Resources.Load("Textures/RacePlayButton") as Texture2D;
		RacePlayButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("RacePlayButton").transform;
        RacePlayButtonTransform.renderer.material.mainTexture = RacePlayTexture;
		RacePlayButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
		
		GoProTexture = Resources.Load("Textures/ButtonBackground") as Texture2D;
		GoProButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("GoProButton").transform;
        GoProButtonTransform.renderer.material.mainTexture = GoProTexture;
		GoProButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
		// The Go button uses the same background texture as the Go Pro button.
		GoButtonTransform = InterfaceHelpers.InstantiateInterfacePlane("GoButton").transform;
        GoButtonTransform.renderer.material.mainTexture = GoProTexture;
		GoButtonTransform.renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
	}
	
	/// <summary>
	/// Merges the far-distance parts of every scattered kind: bushes, two grass colours, four tree
	/// types and two animals. The grass batches also receive their colour.
	/// </summary>
	void BatchGameObjectsLods1()
	{
        BatchLods1("BushesLod1", ImpostersClasses.Bush, BushesLodDistance);

        // Grass

        BatchLods1("Grass1Lod1", ImpostersClasses.Grass1, GrassLodDistance, GrassColor1);
        BatchLods1("Grass2Lod1", ImpostersClasses.Grass2, GrassLodDistance, GrassColor2);

        // Trees

        BatchLods1("SmallSavannaALod1", ImpostersClasses.Tree1, TreesLodDistance);
        BatchLods1("SmallSavannaBLod1", ImpostersClasses.Tree2, TreesLodDistance);
        BatchLods1("TreeAcaciaALod1", ImpostersClasses.Tree3, TreesLodDistance);
        BatchLods1("TreeAcaciaBLod1", ImpostersClasses.Tree4, TreesLodDistance);
		
		// Animals
		
        BatchLods1("ElephantLod1", ImpostersClasses.Elephant, AnimalsLodDistance);
        BatchLods1("RhinocerosLod1", ImpostersClasses.Rhinoceros, AnimalsLodDistance);
    }
	
	void ShowChartboostAd()
	{
	}
	
	/// <summary>
	/// On Android only, creates the ad wrapper with the current activity through the Java bridge;
	/// only m of 1 or 2 requests an ad.
	/// </summary>
	void ShowLeadBoltAd(int m) // обнови список в AndroidManifest.xml
	{
		if(PlatformAndroid)
		{
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject UnityPlayerCurrentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject LeadBoltObject = new AndroidJavaObject("com.unity.wrapper.LeadBoltUnity", new object[]{UnityPlayerCurrentActivity});
			if(m == 1) LeadBoltObject.Call("loadAd", new object[]{"LEADBOLT_AD_ID_1"});
			else if(m == 2) LeadBoltObject.Call("loadAd", new object[]{"LEADBOLT_AD_ID_2"});
		}
	}
	
	/// <summary>
	/// Builds the game in dependency order: saved times, sizes, light and shaders; the terrain,
	/// which every later placement raycasts; grass, trees, bushes and animals; audio; car assets
	/// and the two cars; the camera, which reads the player car's bounds; the interface; boundary
	/// walls; merging of far-distance parts once every imposter exists; and the finish flag. The
	/// game opens on MainMenu with the player car parked, kinematic, at the centre of the terrain.
	/// </summary>
	void Start ()
	{
		UpdatePlatformVariables();

        if (PlayerPrefs.HasKey(PlayerTimeKey))
        {
            // PlayerPrefsX stores the whole array under one key.
            PlayerTime = PlayerPrefsX.GetFloatArray(PlayerTimeKey);
        }
        // A missing key or an array of the wrong length is replaced by a new one full of Infinity,
        // meaning no best time on any track.
        if (!PlayerPrefs.HasKey(PlayerTimeKey) || (PlayerTime.Length != SeedsCount))
        {
            PlayerTime = new float[SeedsCount];
            for (int i = 0; i < PlayerTime.Length; i++) { PlayerTime[i] = Mathf.Infinity; }
        }

        Screen.showCursor = false;
        DiagonalK = Mathf.Sqrt(2f);
        TileSize = GetTileSize();
        TileSizeHalf = TileSize * 0.5f;
		
		// Far clip at three terrain widths, 2304 units.
		Camera.main.farClipPlane = TerrainSize * 3f;
		
		InstantiateSunLight();
		ShadersLoad();
		
        TerrainLayer = LayerMask.NameToLayer("Terrain");
        ShadowMaterial = Resources.Load("Materials/Shadow") as Material;
		
		SkyTransform = (Instantiate(Resources.Load("Prefabs/SkyboxMesh")) as GameObject).transform;
		SkyTransform.localScale = new Vector3(1f, 1f, 1f) * TerrainSize * 3f;
		
        if (FreeVersion)
        {
        	ShowLeadBoltAd(1);
        }
		

        // true loads the terrain mesh from Resources instead of generating it.
        InstantiateTerrain(true);
		
		InstantiateGrass();
		
		
		InstantiateTrees();
		InstantiateBushes();
		InstantiateAnimals();
		
        // Sounds
        MusicLoad();
		SoundsLoad();

        CheckPointSoundSource = Camera.main.gameObject.AddComponent<AudioSource>();
        CheckPointSoundSource.playOnAwake = false;
        CheckPointSoundSource.volume = CheckPointSoundVolume;

        // Cars
        BaseCarPrefab = Resources.Load("Prefabs/BaseCar") as GameObject;
        BaseCarBodyMesh = (Resources.Load("Meshes/Cars/BaseCarBody") as GameObject).GetComponent<MeshFilter>().sharedMesh;
        BaseCarBodyColliderMesh = (Resources.Load("Meshes/Cars/BaseCarBodyCollider") as GameObject).GetComponent<MeshFilter>().sharedMesh;
		CarWheelPrefab = Resources.Load("Prefabs/CarWheel") as GameObject;
		CheckPointMaterial = Resources.Load("Materials/CheckPoint") as Material;
		
		CarImposter = Resources.Load("Prefabs/Imposters/Car_Imposter") as GameObject;
		
		// Six body materials cycled on the car choosing screen; the opponent uses a separate
		// material.
		CarMaterial.Add(Resources.Load("Materials/Cars/SubaruImprezaKenblock3") as Material);
		CarMaterial.Add(Resources.Load("Materials/Cars/SubaruImprezaWRC") as Material);
		CarMaterial.Add(Resources.Load("Materials/Cars/SubaruImprezaKenblock2") as Material);
		CarMaterial.Add(Resources.Load("Materials/Cars/SubaruImprezaWRC2") as Material);
		CarMaterial.Add(Resources.Load("Materials/Cars/SubaruImprezaKenblock4") as Material);
		CarMaterial.Add(Resources.Load("Materials/Cars/SubaruImprezaWRC3") as Material);
		
		Car2Material = Resources.Load("Materials/Cars/SubaruImprezaWRC4") as Material;
		
		InstantiateCar("Car1", CarMaterial[0], true);
		// Measured right after the player car is built and before the camera setup, track
		// thickness and race placement, which all read it.
		Car0OriginalBounds = Helpers.GetSummaryBoundsOfAllObjectRenderers(Car[0].cTransform, true);
        CarInteractionDistance = (Car0OriginalBounds.size.x * 1.25f);
        InstantiateCar("Car2", Car2Material, false);
		
		SetupCamera();
        
		RaceSplineMaterial = Resources.Load("Materials/RaceSpline") as Material;

        RaceSplineThickness = Car0OriginalBounds.size.x;

        // Parks the player car, kinematic, at the terrain centre for the main menu.
        SetCarToMainMenu(true);
		
		Skidmarks = (Instantiate(Resources.Load("Prefabs/Skidmarks")) as GameObject).transform;
		
		UpdateResolutionAspect();
		
		InstantiateInterface();
		
		InstantiateLocationLimitPlanes();
		
		BatchGameObjectsLods1(); // BatchObjectParts
		
		InstantiateFinishFlag();
	}

    /// <summary>
    /// With m true, makes the player car kinematic, places it level at the terrain centre and snaps
    /// the camera to it; with false, only hands the car back to physics. The shadow is refreshed
    /// either way.
    /// </summary>
    void SetCarToMainMenu(bool m)
    {
        Car[0].cRigidbody.isKinematic = m;

        if (m)
        {
            SetTransformOnTerrain(Car[0].cTransform, new Vector3(0f, 0f, 0f), Car0OriginalBounds.size.y, true, true, Car0OriginalBounds);
            SetCameraToCar(0);
		}
        UpdateCarShadow(0);
    }

    /// <summary>
    /// Drapes the shadow plane on the terrain. The plane keeps only the car's yaw, and each vertex
    /// is taken to world space, set 0.1 above the terrain at the same X and Z, and brought back to
    /// local space. Because the plane's frame is yaw-only, local X and Z stay fixed and only the
    /// heights change, so the same array is reused every frame.
    /// </summary>
    void UpdateCarShadow(int CarNumber)
    {
        Transform CarTransform = Car[CarNumber].cTransform;
        Car[CarNumber].shadow.eulerAngles = new Vector3(0f, CarTransform.eulerAngles.y, 0f);

        for (int i = 0; i < Car[CarNumber].shadowMeshVertices.Length; i++)
        {
            Car[CarNumber].shadowMeshVertices[i] = Car[CarNumber].shadow.InverseTransformPoint(GetVector3WithTerrainHeight(Car[CarNumber].shadow.TransformPoint(Car[CarNumber].shadowMeshVertices[i]), ShadowOffsetY));
        }

        Car[CarNumber].shadowMesh.MarkDynamic();
        Car[CarNumber].shadowMesh.vertices = Car[CarNumber].shadowMeshVertices;
        Car[CarNumber].shadowMeshFilter.sharedMesh = Car[CarNumber].shadowMesh;
    }

    /// <summary>
    /// True when square sn is the car's square or one of its eight neighbours. Neighbour
    /// coordinates are clamped to the grid, so at an edge some candidates repeat the car's own row
    /// or column instead of wrapping. Example with 32 squares per side: car square 33 (X 1, Z 1)
    /// accepts 0, 1, 2, 32, 33, 34, 64, 65 and 66.
    /// </summary>
    public static bool IsSquareOfCar(int sn, int CarNumber)
    {
        int CarSquareX = GetSquareXNumber(CarSquareNumber[CarNumber]);
        
        int CarSquareZ = GetSquareZNumber(CarSquareNumber[CarNumber]);

        int LastSquare = SectorsResolution - 1;
        int a1 = Mathf.Clamp(CarSquareX - 1, 0, LastSquare);
        int a2 = Mathf.Clamp(CarSquareX + 1, 0, LastSquare);
        int b1 = Mathf.Clamp(CarSquareZ - 1, 0, LastSquare);
        int b2 = Mathf.Clamp(CarSquareZ + 1, 0, LastSquare);

        int b3 = (CarSquareZ * SectorsResolution);
        int b4 = (b1 * SectorsResolution);
        int b5 = (b2 * SectorsResolution);

        int q1 = b3 + a1;
        int q2 = b3 + a2;
        int q3 = b4 + CarSquareX;
        int q4 = b5 + CarSquareX;
        int q5 = b4 + a1;
        int q6 = b4 + a2;
        int q7 = b5 + a1;
        int q8 = b5 + a2;
        
        bool r = false;
        if (sn == CarSquareNumber[CarNumber] || sn == q1 || sn == q2 || sn == q3 || sn == q4 || sn == q5 || sn == q6 || sn == q7 || sn == q8)
        {
            r = true;
        }
        return r;
    }

    /// <summary>
    /// Rebuilds the car's tree index list with every tree in the car's 3 by 3 block; called only
    /// when the car changes square.
    /// </summary>
    void UpdateTreesNumbersListInCarSquares(int CarNumber)
    {
        TreesNumbersInCarSquares[CarNumber] = Helpers.FindAllIndex(Trees, (BatchElementClass element) => { return IsSquareOfCar(element.SquareNumber, CarNumber); } );
    }
    /// <summary>
    /// Moves the car's one kinematic tree collider to the nearest tree in its block and gives it
    /// that tree type's bark mesh. Because of &lt;=, a later tree wins a tie. The collider moves
    /// only when the nearest tree changes, and stays where it is when the block has no tree.
    /// </summary>
    void UpdateTreeCollider(int CarNumber)
    {
        float NearestDistance = Mathf.Infinity;
        int NearestNumber = -1;
        for (int i = 0; i < TreesNumbersInCarSquares[CarNumber].Count; i++)
        {
            int tn = TreesNumbersInCarSquares[CarNumber][i];
            float Distance = Vector3.Distance(Car[CarNumber].cTransform.position, Trees[tn].tTransform.position);
            if (Distance <= NearestDistance)
            {
                NearestDistance = Distance;
                NearestNumber = tn;
            }
        }

        if (NearestNumber != -1)
        {
            if (Helpers.LastNotEqualCurrent<int>(ref Car[CarNumber].lastNearestTreeNumber, NearestNumber))
            {
                Car[CarNumber].TreeCollider.position = Trees[NearestNumber].tTransform.position;
                // Rotation comes from the Bark child of the tree's Lod_0, so the collider matches
                // the trunk's tilt and yaw.
                Car[CarNumber].TreeCollider.rotation = Trees[NearestNumber].tTransform.FindChild("Bark").rotation;
                Car[CarNumber].TreeMeshCollider.sharedMesh = TreeBarkMesh[Trees[NearestNumber].tTypeNumber];
            }
        }
    }

    void UpdateAnimalsNumbersListInCarSquares(int CarNumber)
    {
        AnimalsNumbersInCarSquares[CarNumber] = Helpers.FindAllIndex(Animals, (BatchElementClass element) => { return IsSquareOfCar(element.SquareNumber, CarNumber); } );
    }
    /// <summary>
    /// Same nearest search as UpdateTreeCollider, over the animal list. When the nearest animal
    /// changes, the collider moves to it and takes that type's mesh only if the animal is at least
    /// half of AnimalsLodDistance (62.5 units) away. Closer than that the mesh is cleared, leaving
    /// the capsule colliders that InstantiateAnimals put on the Lod_High bones. The mesh choice is
    /// made only at the moment the nearest animal changes.
    /// </summary>
    void UpdateAnimalCollider(int CarNumber)
    {
        float NearestDistance = Mathf.Infinity;
        int NearestNumber = -1;
        for (int i = 0; i < AnimalsNumbersInCarSquares[CarNumber].Count; i++)
        {
            int tn = AnimalsNumbersInCarSquares[CarNumber][i];
            float Distance = Vector3.Distance(Car[CarNumber].cTransform.position, Animals[tn].tTransform.position);
            if (Distance <= NearestDistance)
            {
                NearestDistance = Distance;
                NearestNumber = tn;
            }
        }

        if (NearestNumber != -1)
        {
            if (Helpers.LastNotEqualCurrent<int>(ref Car[CarNumber].lastNearestAnimalNumber, NearestNumber))
            {
                Car[CarNumber].AnimalCollider.position = Animals[NearestNumber].tTransform.position;
                Car[CarNumber].AnimalCollider.rotation = Animals[NearestNumber].tTransform.rotation;
                if (NearestDistance >= (AnimalsLodDistance * 0.5f))
                {
                    Car[CarNumber].AnimalMeshCollider.sharedMesh = AnimalColliderMesh[Animals[NearestNumber].tTypeNumber];
                }
                else
                {
                    Car[CarNumber].AnimalMeshCollider.sharedMesh = null;
                }
            }
        }
    }
	
    bool IsPositionOutsideActiveArea(Vector3 p)
    {
        bool b = Mathf.Abs(p.x) > TileSize || Mathf.Abs(p.z) > TileSize;
        return b;
    }
	
	void UpdateCarPassedCheckPointsCountText(int CarNumber)
	{
        InterfaceHelpers.UpdateInterfaceTextTexture(CarCheckpointsCountTextPlane, Car[CarNumber].CarPassedCheckPointsCount.ToString(), Color.white);
	}

    /// <summary>
    /// Shows the finish flag only once the car has passed at least the total minus five
    /// checkpoints: with 9 checkpoints, from the 4th on.
    /// </summary>
    public static void HideFlagIfFarFromFinishCheckPoint(int CarNumber)
    {
        FinishFlag.gameObject.SetActive(Car[CarNumber].CarPassedCheckPointsCount >= CheckPointsCount - 5);
    }
    /// <summary>
    /// Shows only the part of the track around the car's next checkpoint. A block of four vertices
    /// stays white when its first index is within 32 of four times the checkpoint index, about
    /// eight middle points either way; every other block gets zero colour and alpha. Example: next
    /// checkpoint 11 gives rv 44, so the blocks starting at 12 to 76 stay visible. The whole colour
    /// array is then written back to the mesh.
    /// </summary>
    public static void HideFarRaceSplineVertices(int CarNumber)
    {
        int rv = Car[CarNumber].CarNextCheckPoint * 4;
        for (int i = 0; i < RaceSplineVertices.Count; i += 4)
        {
            bool cond = Mathf.Abs(i - rv) > 32;
            if (cond)
            {
                for (int k = 0; k < 4; k++)
                {
                    int index = i + k;
                    RaceSplineColors[index] = new Color32(0, 0, 0, 0);
                }
            }
            else
            {
                for (int k = 0; k < 4; k++)
                {
                    int index = i + k;
                    RaceSplineColors[index] = new Color32(255, 255, 255, 255);
                }
            }
        }
        s.mesh.MarkDynamic();
        s.mesh.colors32 = RaceSplineColors.ToArray();
    }

    /// <summary>
    /// Seconds within the minute, truncated: 125.7 gives 5.
    /// </summary>
    int GetSeconds(float Seconds)
    {
        return (int)(Seconds % 60f);
    }
    /// <summary>
    /// Whole minutes: (125.7 - 5) / 60 = 2.01, truncated to 2.
    /// </summary>
    int GetMinutes(float Seconds)
    {
        return (int)((Seconds - GetSeconds(Seconds)) / 60f);
    }
	
	/// <summary>
	/// Runs on each screen change and acts only on entering RaceFinish. It stops the player car,
	/// writes the place and the time as minutes with zero-padded seconds, saves a new best time for
	/// the current Seed, and shows the best time. The player is first when its passed count is at
	/// least the opponent's, so a tie counts as first.
	/// </summary>
	void UpdateRaceFinishEffect()
	{
		if(CurrentScreen == MenuScreens.RaceFinish)
		{
			Car[0].cControl.steerInput = 0f;
			Car[0].cControl.motorInput = 0f;
			Car[0].cControl.brakeInput = 1f;
			Car[0].cRigidbody.velocity = Vector3.zero;
			Car[0].cRigidbody.angularVelocity = Vector3.zero;
			string Place = (Car[0].CarPassedCheckPointsCount >= Car[1].CarPassedCheckPointsCount) ? "1" : "2";
            FinishTextLine[0] = "You came in " + Place + " Place";
			
            InterfaceHelpers.UpdateInterfaceTextTexture(FinishTextLineTextPlane[0], FinishTextLine[0], Color.white);
			
            int CarPassedSecondsInt = GetSeconds(Car[0].CarPassedSeconds);
            int CarPassedMinutesInt = GetMinutes(Car[0].CarPassedSeconds);
            string CarPassedSecondsText = CarPassedSecondsInt.ToString();
            // Seconds below 10 get a leading zero, so 2 minutes 5 seconds shows as 2:05.
            if (CarPassedSecondsInt < 10) { CarPassedSecondsText = "0" + CarPassedSecondsText; }
			
            FinishTextLine[1] = "Your time was " + CarPassedMinutesInt.ToString() + ":" + CarPassedSecondsText;
            InterfaceHelpers.UpdateInterfaceTextTexture(FinishTextLineTextPlane[1], FinishTextLine[1], Color.white);
			
			// Infinity, the no-record value, is beaten by any finite time.
			if(Car[0].CarPassedSeconds < PlayerTime[Seed])
			{
				PlayerTime[Seed] = Car[0].CarPassedSeconds;
                PlayerPrefsX.SetFloatArray(PlayerTimeKey, PlayerTime);
			}

            FinishTextLine[2] = "Best Time:" + GetMinutes(PlayerTime[Seed]) + ":" + GetSeconds(PlayerTime[Seed]);
            InterfaceHelpers.UpdateInterfaceTextTexture(FinishTextLineTextPlane[2], FinishTextLine[2], Color.white);
		}
	}

    /// <summary>
    /// Per-frame race logic for one active car. The opponent steps to its next checkpoint whenever
    /// it comes within CarCheckPointDistance of its target; when near the player or behind the
    /// player's checkpoint it turns and moves straight toward the target at a speed eased toward
    /// 0.36 of the player car's maximum-speed product. The player car counts checkpoints, plays
    /// sounds, ends the race on the last one, and maps the input from GetCarInputData onto gear,
    /// motor, brake and steering.
    /// </summary>
    void UpdateCarInput(int CarNumber)
    {
        if (Car[CarNumber].cTransform.gameObject.activeSelf)
        {
            if (Car[CarNumber].cExternalInput)
            {
                // The opponent keeps stepping while its count is at most CheckPointsCount, one
                // step beyond where the player's counting stops.
                if (Car[CarNumber].CarPassedCheckPointsCount <= CheckPointsCount)
                {
                    // -1 fires at once and picks the first checkpoint; after that the car has to
                    // come within CarCheckPointDistance of its current target.
                    if (Car[CarNumber].CarNextCheckPoint == -1 || Vector3.Distance(Car[CarNumber].cTransform.position, RaceSplineMiddlePoints[Car[CarNumber].CarNextCheckPoint]) < CarCheckPointDistance)
                    {
                        int NextCheckPoint = GetNextRaceSplinePoint(CarNumber, CheckpointsApproximityStep);
                        Car[CarNumber].CarPassedCheckPointsCount += 1;
                        Car[CarNumber].CarNextCheckPoint = NextCheckPoint;
                        // The target point is half a player car height above the terrain, the
                        // level the opponent drives at.
                        Car[CarNumber].CarNextRaceHeightedSplinePoint = GetVector3WithTerrainHeight(RaceSplineMiddlePoints[Car[CarNumber].CarNextCheckPoint], Car0OriginalBounds.size.y * 0.5f);
                    }
                    // The opponent moves only when it is within CarWaitDistance of the player or
                    // its checkpoint index is behind the player's; otherwise it waits in place.
                    if (Vector3.Distance(Car[0].cTransform.position, Car[CarNumber].cTransform.position) < CarWaitDistance || Car[CarNumber].CarNextCheckPoint < Car[0].CarNextCheckPoint)
                    {
                        Quaternion q = Quaternion.LookRotation(Car[CarNumber].CarNextRaceHeightedSplinePoint - Car[CarNumber].cTransform.position);
                        // Only the yaw of the look rotation is kept, so the opponent turns toward
                        // the target without pitching or rolling.
                        q = Quaternion.Euler(new Vector3(0f, q.eulerAngles.y, 0f));
                        Car[CarNumber].cTransform.rotation = Quaternion.Lerp(Car[CarNumber].cTransform.rotation, q, 10f * Time.deltaTime);
                        float carSpeedMultiplier = 0.36f;
                        float CarMaxSpeed = Car[0].cControl.maxSpeed * Car[0].cControl.motorForceFactor * carSpeedMultiplier;
                        Car[CarNumber].Speed = Helpers.SlowlySetBase(Car[CarNumber].Speed, CarMaxSpeed, CarMaxSpeed * Time.deltaTime / 5f);
                        // Height eases toward the ground under the opponent at the same rate as
                        // its travel, so it follows slopes; Vector3.MoveTowards then moves it
                        // toward the target without overshooting.
                        Car[CarNumber].CarTargetPositionY = Mathf.MoveTowards(Car[CarNumber].CarTargetPositionY, GetTerrainHeightAtPoint(Car[CarNumber].cTransform.position) + Car0OriginalBounds.size.y * 0.5f, Car[CarNumber].Speed * Time.deltaTime);
                        Car[CarNumber].cTransform.position = Vector3.MoveTowards(new Vector3(Car[CarNumber].cTransform.position.x, Car[CarNumber].CarTargetPositionY, Car[CarNumber].cTransform.position.z), Car[CarNumber].CarNextRaceHeightedSplinePoint, Car[CarNumber].Speed * Time.deltaTime);
                    }
                }
            }
            else
            {
                // Signed forward speed, negative when rolling backwards.
                Car[CarNumber].Speed = Vector3.Dot(Car[CarNumber].cRigidbody.velocity, Car[CarNumber].cTransform.forward);
                if (Car[CarNumber].CarPassedCheckPointsCount < CheckPointsCount)
                {
                    if (Car[CarNumber].CarNextCheckPoint == -1 || Vector3.Distance(Car[CarNumber].cTransform.position, RaceSplineMiddlePoints[Car[CarNumber].CarNextCheckPoint]) < CarCheckPointDistance)
                    {
                        int NextCheckPoint = GetNextRaceSplinePoint(CarNumber, CheckpointsApproximityStep);
                        // No length is added on the start pass, when the car has no previous
                        // checkpoint.
                        if (Car[CarNumber].CarPassedCheckPointsCount != -1)
                        {
                            Car[CarNumber].CarPassedCheckPointsLength += Vector3.Distance(RaceSplineMiddlePoints[Car[CarNumber].CarNextCheckPoint], RaceSplineMiddlePoints[NextCheckPoint]);
                        }
                        Car[CarNumber].CarPassedCheckPointsCount += 1;
                        UpdateCarPassedCheckPointsCountText(CarNumber);
                        // No sound on the start pass at count 0. The last checkpoint plays the
                        // second sound and switches the screen to RaceFinish.
                        if (Car[CarNumber].CarPassedCheckPointsCount > 0)
                        {
                            if (Car[CarNumber].CarPassedCheckPointsCount == CheckPointsCount)
                            {
                                CheckPointSoundSource.clip = CheckPoint2Sound;
                                CurrentScreen = MenuScreens.RaceFinish;
                                if (FreeVersion)
                                {
                                    ShowLeadBoltAd(1);
                                }
                            }
                            else
                            {
                                CheckPointSoundSource.clip = CheckPointSound;
                            }
                            CheckPointSoundSource.Play();
                        }
                        // These run before CarNextCheckPoint is advanced, so they use the
                        // checkpoint just reached.
                        HideFarRaceSplineVertices(CarNumber);
                        HideFlagIfFarFromFinishCheckPoint(CarNumber);
                        Car[CarNumber].CarNextCheckPoint = NextCheckPoint;
                        Car[CarNumber].CarNextCheckPointTransform.position = RaceSplineMiddlePoints[NextCheckPoint];
                    }
                }

                Vector3 carInputData = GetCarInputData();
                float inputHorizontal = carInputData.x;
                float inputForward = carInputData.y;
                float inputBackward = carInputData.z;

                float motorInput = 0f;
                float brakeInput = 0f;

                // Gear follows whichever input passes GEARSPEEDMIN: forward gives 1, backward -1,
                // and smaller input 0.
                if (inputForward > GEARSPEEDMIN)
                {
                    Car[CarNumber].cControl.gearInput = 1f;
                }
                else if (inputBackward > GEARSPEEDMIN)
                {
                    Car[CarNumber].cControl.gearInput = -1f;
                }
                else
                {
                    Car[CarNumber].cControl.gearInput = 0f;
                }

                // No input at all brakes fully. Motor input is the size of the active direction;
                // the gear supplies the direction.
                if (inputForward == 0f && inputBackward == 0f) { brakeInput = 1f; }
                if (inputForward > 0f) { motorInput = inputForward; }
                else if (inputBackward > 0f) { motorInput = inputBackward; }

                Car[CarNumber].cControl.steerInput = inputHorizontal;
                Car[CarNumber].cControl.motorInput = motorInput;
                Car[CarNumber].cControl.brakeInput = brakeInput;
            }
        }
    }
	
	// Car("s") functions
	void UpdateCarStandAfterRolled(int cn)
	{
        // Rights a car that has almost stopped (speed above 0 but below 0.2) while not all wheels
        // are grounded. After 4 seconds in that state it is lifted by one car height and its pitch
        // and roll are cleared; any frame outside the state resets the timer.
        if (Mathf.Abs(Car[cn].Speed) > 0f && Mathf.Abs(Car[cn].Speed) < 0.2f && !Car[cn].cControl.AreAllWheelsGrounded())
		{
            Car[cn].TimeAfterRolled += Time.deltaTime;
			if(Car[cn].TimeAfterRolled > CarStandAfterRolledTimePeriod)
			{
				Car[cn].cTransform.position += new Vector3(0f, Car0OriginalBounds.size.y, 0f);
                Car[cn].cTransform.eulerAngles = new Vector3(0f, Car[cn].cTransform.eulerAngles.y, 0f);
				Car[cn].TimeAfterRolled = 0f;
			}
		}
		else
		{
            Car[cn].TimeAfterRolled = 0f;
		}
	}
	
	/// <summary>
	/// For active cars: the physics car runs roll recovery, sound, visuals and damage in that
	/// order, and every car updates its shadow.
	/// </summary>
	void UpdateCar(int cn)
	{
        if (Car[cn].cTransform.gameObject.activeSelf)
        {
            if (!Car[cn].cExternalInput)
            {
                UpdateCarStandAfterRolled(cn);

                Car[cn].cSound.UpdateCarSound(); // transform sound animation updating
                Car[cn].cVisuals.UpdateCarVisuals(); // Car visual bodyroll updating

                UpdateCarDamage(cn);
            }
            UpdateCarShadow(cn);
        }
	}
	
	/// <summary>
	/// Turns the sky 1.5 degrees per second, wrapped at 360, and keeps it centred on the camera.
	/// </summary>
	void UpdateSky()
	{
        float RotationSpeed = 1.5f;
		SkyAngle = (SkyAngle + Time.deltaTime * RotationSpeed) % 360f;
        SkyTransform.eulerAngles = new Vector3(0f, SkyAngle, 0f);
        SkyTransform.position = Camera.main.transform.position;
	}
	
	/// <summary>
	/// Shown only on the Race screen, in the top-left corner inset by InterfaceOffset; the vertical
	/// offset is scaled by ResolutionAspect.
	/// </summary>
	void UpdateCheckpointsWordTextPlane()
	{
        CheckpointsWordTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.Race);
		if(CheckpointsWordTextPlane.tPlane.gameObject.activeSelf)
		{
            CheckpointsWordTextPlane.tPosition = new Vector2((CheckpointsWordTextPlane.tSize * 0.5f) + InterfaceOffset, 1f - ((CheckpointsWordTextPlane.tSize * 0.5f) + InterfaceOffset) * ResolutionAspect);
			InterfaceHelpers.UpdateInterfaceTextPlane(CheckpointsWordTextPlane, CheckpointsWordTextPlane.tPosition, new Vector2(CheckpointsWordTextPlane.tSize, CheckpointsWordTextPlane.tSize * ResolutionAspect));
		}
	}
	
	/// <summary>
	/// Race timer, top left, set lower than the Checkpoints word by half of SymbolHeight scaled by
	/// ResolutionAspect.
	/// </summary>
	void UpdateCarTimerTextPlane()
	{
        CarTimerTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.Race);
        if (CarTimerTextPlane.tPlane.gameObject.activeSelf)
        {
            float HalfSymbolHeight = SymbolHeight * 0.5f;
            CarTimerTextPlane.tPosition = new Vector2((CarTimerTextPlane.tSize * 0.5f) + InterfaceOffset, 1f - ((CarTimerTextPlane.tSize * 0.5f) + InterfaceOffset + HalfSymbolHeight) * ResolutionAspect);
            InterfaceHelpers.UpdateInterfaceTextPlane(CarTimerTextPlane, CarTimerTextPlane.tPosition, new Vector2(CarTimerTextPlane.tSize, CarTimerTextPlane.tSize * ResolutionAspect));
        }
	}
	
	/// <summary>
	/// Track number, top left, set lower by a full SymbolHeight, below the timer.
	/// </summary>
	void UpdateTrackNumberTextPlane()
	{
        TrackNumberTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.Race);
        if (TrackNumberTextPlane.tPlane.gameObject.activeSelf)
        {
            float HalfSymbolHeight = SymbolHeight * 0.5f;
            TrackNumberTextPlane.tPosition = new Vector2((TrackNumberTextPlane.tSize * 0.5f) + InterfaceOffset, 1f - ((TrackNumberTextPlane.tSize * 0.5f) + InterfaceOffset + HalfSymbolHeight * 2f) * ResolutionAspect);
            InterfaceHelpers.UpdateInterfaceTextPlane(TrackNumberTextPlane, TrackNumberTextPlane.tPosition, new Vector2(TrackNumberTextPlane.tSize, TrackNumberTextPlane.tSize * ResolutionAspect));
        }
	}
	
	/// <summary>
	/// "Choose your car" label, top left, shown only on the car choosing screen.
	/// </summary>
	void UpdateCarChooseTextPlane()
	{
        CarChooseTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.CarChoosing);
        if (CarChooseTextPlane.tPlane.gameObject.activeSelf)
        {
            CarChooseTextPlane.tPosition = new Vector2((CarChooseTextPlane.tSize * 0.5f) + InterfaceOffset, 1f - ((CarChooseTextPlane.tSize * 0.5f) + InterfaceOffset) * ResolutionAspect);
            InterfaceHelpers.UpdateInterfaceTextPlane(CarChooseTextPlane, CarChooseTextPlane.tPosition, new Vector2(CarChooseTextPlane.tSize, CarChooseTextPlane.tSize * ResolutionAspect));
        }
	}
	
	/// <summary>
	/// "Choose your course" label, top left, shown only on the race choosing screen.
	/// </summary>
	void UpdateRaceChooseTextPlane()
	{
        RaceChooseTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.RaceChoosing);
        if (RaceChooseTextPlane.tPlane.gameObject.activeSelf)
        {
            RaceChooseTextPlane.tPosition = new Vector2((RaceChooseTextPlane.tSize * 0.5f) + InterfaceOffset, 1f - ((RaceChooseTextPlane.tSize * 0.5f) + InterfaceOffset) * ResolutionAspect);
            InterfaceHelpers.UpdateInterfaceTextPlane(RaceChooseTextPlane, RaceChooseTextPlane.tPosition, new Vector2(RaceChooseTextPlane.tSize, RaceChooseTextPlane.tSize * ResolutionAspect));
        }
	}
	
	/// <summary>
	/// Go Pro text in the bottom-left corner on the main menu, at the same centre as its button.
	/// </summary>
	void UpdateGoProTextPlane()
	{
        GoProTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.MainMenu);
		if(GoProTextPlane.tPlane.gameObject.activeSelf)
		{
            GoProTextPlane.tPosition = new Vector2(0.05f + InterfaceOffset, (0.05f + InterfaceOffset) * ResolutionAspect);
			InterfaceHelpers.UpdateInterfaceTextPlane(GoProTextPlane, GoProTextPlane.tPosition, new Vector2(GoProTextPlane.tSize, GoProTextPlane.tSize * ResolutionAspect));
		}
	}
	
	/// <summary>
	/// Go text at the screen centre on the RaceGo screen, over the Go button.
	/// </summary>
	void UpdateGoTextPlane()
	{
        GoTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.RaceGo);
		if(GoTextPlane.tPlane.gameObject.activeSelf)
		{
            GoTextPlane.tPosition = new Vector2(0.5f, 0.5f);
			InterfaceHelpers.UpdateInterfaceTextPlane(GoTextPlane, GoTextPlane.tPosition, new Vector2(GoTextPlane.tSize, GoTextPlane.tSize * ResolutionAspect));
		}
	}

    /// <summary>
    /// Placed to the right of the Checkpoints word so that the widths chain edge to edge. Example:
    /// the word at x 0.12 with width 0.2 and the count with width 0.05 put the count at 0.12 + 0.1
    /// + 0.025 = 0.245.
    /// </summary>
    void UpdateCarCheckpointsCountTextPlane()
    {
        CarCheckpointsCountTextPlane.tPosition = new Vector2(CheckpointsWordTextPlane.tPosition.x + CheckpointsWordTextPlane.tSize * 0.5f + CarCheckpointsCountTextPlane.tSize * 0.5f, 1f - ((CarCheckpointsCountTextPlane.tSize * 0.5f) + InterfaceOffset) * ResolutionAspect);
        InterfaceHelpers.UpdateInterfaceTextPlane(CarCheckpointsCountTextPlane, CarCheckpointsCountTextPlane.tPosition, new Vector2(CarCheckpointsCountTextPlane.tSize, CarCheckpointsCountTextPlane.tSize * ResolutionAspect));
    }
    /// <summary>
    /// Follows the passed count the same way: 0.245 + 0.025 + 0.05 = 0.32, giving the word, the
    /// passed count and "/total" in one row.
    /// </summary>
    void UpdateCheckpointsCountTextPlane()
    {
        CheckpointsCountTextPlane.tPosition = new Vector2(CarCheckpointsCountTextPlane.tPosition.x + CarCheckpointsCountTextPlane.tSize * 0.5f + CheckpointsCountTextPlane.tSize * 0.5f, 1f - ((CheckpointsCountTextPlane.tSize * 0.5f) + InterfaceOffset) * ResolutionAspect);
        InterfaceHelpers.UpdateInterfaceTextPlane(CheckpointsCountTextPlane, CheckpointsCountTextPlane.tPosition, new Vector2(CheckpointsCountTextPlane.tSize, CheckpointsCountTextPlane.tSize * ResolutionAspect));
    }

    /// <summary>
    /// Track number at the screen centre on the race choosing screen.
    /// </summary>
    void UpdateSeedTextPlane()
    {
        SeedTextPlane.tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.RaceChoosing);
		if(SeedTextPlane.tPlane.gameObject.activeSelf)
		{
            SeedTextPlane.tPosition = new Vector2(0.5f, 0.5f);
			InterfaceHelpers.UpdateInterfaceTextPlane(SeedTextPlane, SeedTextPlane.tPosition, new Vector2(SeedTextPlane.tSize, SeedTextPlane.tSize * ResolutionAspect));
		}
    }

    /// <summary>
    /// True when p lies strictly inside the rectangle of size bs centred at bp; points on the edge
    /// do not count.
    /// </summary>
    public static bool IsPointInButtonDimensions(Vector2 p, Vector2 bs, Vector2 bp)
    {
        Vector2 bs2 = bs * 0.5f;
        return (p.x > bp.x - bs2.x && p.x < bp.x + bs2.x && p.y > bp.y - bs2.y && p.y < bp.y + bs2.y);
    }

    /// <summary>
    /// Runs on each screen change. Entering Pause shows the play texture, pauses the checkpoint,
    /// engine and skid audio, requests an ad in the free version, and sets timeScale to 0, which
    /// also makes Time.deltaTime 0 for the timers and easing. Any other screen sets timeScale back
    /// to 1.
    /// </summary>
    void UpdatePauseEffect()
    {
        PauseButtonTransform.renderer.material.mainTexture = (CurrentScreen == MenuScreens.Pause) ? PlayTexture : PauseTexture;
		if(CurrentScreen == MenuScreens.Pause)
        {
            CheckPointSoundSource.Pause();
            Car[0].cSound.EngineAudio.Pause();
            Car[0].cSound.SkidAudio.Pause();
            if (FreeVersion)
            {
                ShowLeadBoltAd(2);
            }
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }
	
	/// <summary>
	/// Tests the two tracked touches and the mouse against a button rectangle. With CurrentPressing
	/// false it detects a release this frame (touch phase Ended or mouse button up); with true it
	/// detects a hold (touch Stationary or mouse button held).
	/// </summary>
	bool IsButtonPressed(Vector2 ButtonSize, Vector2 ButtonPosition, bool CurrentPressing = false)
	{
		// A screen already changed by another button this frame takes no more presses, so a tap
		// on Repeat or Home is not read again by the button that takes its place.
		if(CurrentScreen != LastScreen) return false;
		if((IsPointInButtonDimensions(TouchPosition, ButtonSize, ButtonPosition) && ((!CurrentPressing && ((Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))) || (CurrentPressing && ((Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Stationary) || Input.GetMouseButton(0))))) || (IsPointInButtonDimensions(Touch2Position, ButtonSize, ButtonPosition) && ((!CurrentPressing && ((Input.touchCount >= 1 && Input.GetTouch(1).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))) || (CurrentPressing && ((Input.touchCount >= 1 && Input.GetTouch(1).phase == TouchPhase.Stationary) || Input.GetMouseButton(0))))))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

    /// <summary>
    /// Top-right slot, shown on Race and Pause; a press toggles between them. The top-right row has
    /// its first slot centre at x = 1 - (0.05 + 0.02) = 0.93, and each further slot is 0.12 to the
    /// left.
    /// </summary>
    void UpdatePauseButton()
    {
        PauseButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.Race || CurrentScreen == MenuScreens.Pause);
		if(PauseButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			Vector2 ButtonPosition = new Vector2(1f - ((ButtonSize.x * 0.5f) + InterfaceOffset), 1f - ButtonSize.y * 0.5f - InterfaceOffset * ResolutionAspect);
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			if(ButtonPressed)
			{
                if (CurrentScreen == MenuScreens.Pause) { CurrentScreen = MenuScreens.Race; }
				else { CurrentScreen = MenuScreens.Pause; }
			}
            InterfaceHelpers.UpdateInterfacePlane(PauseButtonTransform, ButtonPosition, ButtonSize);
		}
    }

    /// <summary>
    /// Shown on Pause and RaceFinish: in the second slot (0.81) on RaceFinish and the third (0.69)
    /// on Pause, where Pause and Home hold the first two. A press restarts the current track on the
    /// RaceStart screen without building a new spline. Track and flag visibility are reset for
    /// checkpoint -1, which keeps the blocks starting at 0 to 28 visible, and the player car stays
    /// kinematic until the play button moves on to RaceGo.
    /// </summary>
    void UpdateRepeatButton()
    {
        RepeatButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.Pause || CurrentScreen == MenuScreens.RaceFinish);
		if(RepeatButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			float Offset = ButtonSize.x + InterfaceOffset;
			Vector2 ButtonPosition = new Vector2(1f - ((ButtonSize.x * 0.5f) + InterfaceOffset) - Offset, 1f - ButtonSize.y * 0.5f - InterfaceOffset * ResolutionAspect);
			if(CurrentScreen == MenuScreens.Pause)
			{
				ButtonPosition.x -= Offset;
			}
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			if(ButtonPressed)
			{
				CurrentScreen = MenuScreens.RaceStart;
                InstantiateRace(false);
                HideFarRaceSplineVertices(0);
                HideFlagIfFarFromFinishCheckPoint(0);
                Car[0].cRigidbody.isKinematic = true;
			}
            InterfaceHelpers.UpdateInterfacePlane(RepeatButtonTransform, ButtonPosition, ButtonSize);
		}
    }
	
	/// <summary>
	/// Writes the best-time line for the current track only when one exists; otherwise
	/// UpdateFinishTextPlanes keeps the line hidden on this screen.
	/// </summary>
	void ShowBestPlayerTimeInRaceChoosingMenu()
	{
		if(PlayerTime[Seed] != Mathf.Infinity)
		{
            FinishTextLine[2] = "Best Time:" + GetMinutes(PlayerTime[Seed]) + ":" + GetSeconds(PlayerTime[Seed]);
			InterfaceHelpers.UpdateInterfaceTextTexture(FinishTextLineTextPlane[2], FinishTextLine[2], Color.white);
		}
	}
	
	void SetCarMaterial(int CarNumber, int mn)
	{
		Car[CarNumber].CarBody.renderer.sharedMaterial = CarMaterial[mn];
	}
	
	/// <summary>
	/// Wraps the track number into 0 to SeedsCount - 1, so -1 becomes 99 and 100 becomes 0, then
	/// refreshes the seed, best-time and track texts.
	/// </summary>
	void UpdateRaceChoosingSeedNumber(int n)
	{
		if(n < 0) { n = SeedsCount - 1; }
		else if(n >= SeedsCount) { n = 0; }
		
		Seed = n;
        InterfaceHelpers.UpdateInterfaceTextTexture(SeedTextPlane, (Seed + 1).ToString(), Color.white);
		ShowBestPlayerTimeInRaceChoosingMenu();
		
        InterfaceHelpers.UpdateInterfaceTextTexture(TrackNumberTextPlane, "Track " + (Seed + 1).ToString(), Color.white);
	}
	
	/// <summary>
	/// Wraps the material index the same way: with six materials, -1 becomes 5 and 6 becomes 0.
	/// </summary>
	void UpdateCarChoosingCarMaterialNumber(int n)
	{
		if(n < 0) { n = CarMaterial.Count - 1; }
		else if(n > CarMaterial.Count - 1) { n = 0; }
		
		Car0MaterialNumber = n;
		SetCarMaterial(0, n);
	}
	
	/// <summary>
	/// Button at the left-centre edge on the two choosing screens. A release steps the car material
	/// or the track number down by one; holding repeats the step every 0.2 seconds. Each release
	/// and each repeat resets the hold timer.
	/// </summary>
	void UpdateLeftButton()
	{
        LeftButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.CarChoosing || CurrentScreen == MenuScreens.RaceChoosing);
		if(LeftButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			Vector2 ButtonPosition = new Vector2((ButtonSize.x * 0.5f) + InterfaceOffset, 0.5f);
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			bool CurrentPressing = IsButtonPressed(ButtonSize, ButtonPosition, true);
			
			// A release in the same frame takes precedence over the hold branch.
			if(ButtonPressed)
			{
				LeftButtonTime = 0f;
				if(CurrentScreen == MenuScreens.CarChoosing)
				{
					UpdateCarChoosingCarMaterialNumber(Car0MaterialNumber - 1);
				}
				else if(CurrentScreen == MenuScreens.RaceChoosing)
				{
					UpdateRaceChoosingSeedNumber(Seed - 1);
				}
			}
			else if(CurrentPressing)
			{
				LeftButtonTime += Time.deltaTime;
				if(LeftButtonTime > 0.2f)
				{
					LeftButtonTime = 0f;
					if(CurrentScreen == MenuScreens.CarChoosing)
					{
						UpdateCarChoosingCarMaterialNumber(Car0MaterialNumber - 1);
					}
					else
					{
						UpdateRaceChoosingSeedNumber(Seed - 1);
					}
				}
			}
			
            InterfaceHelpers.UpdateInterfacePlane(LeftButtonTransform, ButtonPosition, ButtonSize);
		}
	}
	
	/// <summary>
	/// Mirror of UpdateLeftButton at the right-centre edge, stepping up by one.
	/// </summary>
	void UpdateRightButton()
	{
        RightButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.CarChoosing || CurrentScreen == MenuScreens.RaceChoosing);
		if(RightButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			Vector2 ButtonPosition = new Vector2(1f - (ButtonSize.x * 0.5f + InterfaceOffset), 0.5f);
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			bool CurrentPressing = IsButtonPressed(ButtonSize, ButtonPosition, true);
	
			if(ButtonPressed)
			{
				RightButtonTime = 0f;
				if(CurrentScreen == MenuScreens.CarChoosing)
				{
					UpdateCarChoosingCarMaterialNumber(Car0MaterialNumber + 1);
				}
				else if(CurrentScreen == MenuScreens.RaceChoosing)
				{
					UpdateRaceChoosingSeedNumber(Seed + 1);
				}
			}
			else if(CurrentPressing)
			{
				RightButtonTime += Time.deltaTime;
				if(RightButtonTime > 0.2f)
				{
					RightButtonTime = 0f;
					if(CurrentScreen == MenuScreens.CarChoosing)
					{
						UpdateCarChoosingCarMaterialNumber(Car0MaterialNumber + 1);
					}
					else
					{
						UpdateRaceChoosingSeedNumber(Seed + 1);
					}
				}
			}
			
            InterfaceHelpers.UpdateInterfacePlane(RightButtonTransform, ButtonPosition, ButtonSize);
		}
	}
	
	/// <summary>
	/// Shown on CarChoosing, RaceChoosing, RaceStart, Pause and RaceFinish: in the second slot
	/// normally and in the first slot on RaceFinish, where the Pause button is hidden. A press
	/// returns to MainMenu, parks the player car kinematic at the terrain centre, and hides the
	/// track and the checkpoint marker.
	/// </summary>
	void UpdateHomeButton()
	{
        HomeButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.CarChoosing || CurrentScreen == MenuScreens.RaceChoosing || CurrentScreen == MenuScreens.RaceStart || CurrentScreen == MenuScreens.Pause || CurrentScreen == MenuScreens.RaceFinish);
		if(HomeButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			float Offset = ButtonSize.x + InterfaceOffset;
			Vector2 ButtonPosition = new Vector2(1f - ((ButtonSize.x * 0.5f) + InterfaceOffset) - Offset, 1f - ButtonSize.y * 0.5f - InterfaceOffset * ResolutionAspect);
			if(CurrentScreen == MenuScreens.RaceFinish)
			{
				ButtonPosition.x += Offset;
			}
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			if(ButtonPressed)
			{
                CurrentScreen = MenuScreens.MainMenu;
                SetCarToMainMenu(true);
                if (RaceSplineTransform != null)
                {
                    RaceSplineTransform.gameObject.SetActive(false);
                }
                Car[0].CarNextCheckPointTransform.gameObject.SetActive(false);
			}
            InterfaceHelpers.UpdateInterfacePlane(HomeButtonTransform, ButtonPosition, ButtonSize);
		}
	}
	
	/// <summary>
	/// Bottom-left button on the main menu; a press opens an external web page in the browser.
	/// </summary>
	void UpdateGoProButton()
	{
        GoProButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.MainMenu);
		if(GoProButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			Vector2 ButtonPosition = new Vector2(ButtonSize.x * 0.5f + InterfaceOffset, ButtonSize.y * 0.5f + InterfaceOffset * ResolutionAspect);
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			if(ButtonPressed)
			{
                Application.OpenURL("http://play.google.com");
			}
            InterfaceHelpers.UpdateInterfacePlane(GoProButtonTransform, ButtonPosition, ButtonSize);
		}
	}
	
	/// <summary>
	/// Centre button on RaceGo; a press switches to Race, which starts the timer and the car logic
	/// in Update.
	/// </summary>
	void UpdateGoButton()
	{
        GoButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.RaceGo);
		if(GoButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			Vector2 ButtonPosition = new Vector2(0.5f, 0.5f);
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			if(ButtonPressed)
			{
				CurrentScreen = MenuScreens.Race;
			}
            InterfaceHelpers.UpdateInterfacePlane(GoButtonTransform, ButtonPosition, ButtonSize);
		}
	}
	
	/// <summary>
	/// Top-right forward button through the menu flow: MainMenu to CarChoosing, then RaceChoosing
	/// (showing the best time), then RaceStart, where a new track is built and the track and marker
	/// are shown, then RaceGo, where the player car is handed back to physics.
	/// </summary>
	void UpdateRacePlayButton()
	{
        RacePlayButtonTransform.gameObject.SetActive(CurrentScreen == MenuScreens.MainMenu || CurrentScreen == MenuScreens.CarChoosing || CurrentScreen == MenuScreens.RaceChoosing || CurrentScreen == MenuScreens.RaceStart);
		if(RacePlayButtonTransform.gameObject.activeSelf)
		{
			float Size = 0.1f;
			Vector2 ButtonSize = new Vector2(Size, Size * ResolutionAspect);
			Vector2 ButtonPosition = new Vector2(1f - (ButtonSize.x * 0.5f + InterfaceOffset), 1f - ButtonSize.y * 0.5f - InterfaceOffset * ResolutionAspect);
			bool ButtonPressed = IsButtonPressed(ButtonSize, ButtonPosition);
			if(ButtonPressed)
			{
				if(CurrentScreen == MenuScreens.MainMenu)
				{
					CurrentScreen = MenuScreens.CarChoosing;
				}
				else if(CurrentScreen == MenuScreens.CarChoosing)
				{
					CurrentScreen = MenuScreens.RaceChoosing;
					ShowBestPlayerTimeInRaceChoosingMenu();
				}
				else if(CurrentScreen == MenuScreens.RaceChoosing)
				{
					// Rebuild temporary race spline
					CurrentScreen = MenuScreens.RaceStart;
                    // Update set UnityEngine.Random.seed to Seed earlier this frame, so the same
                    // track number always builds the same track.
                    InstantiateRace(true);
                    RaceSplineTransform.gameObject.SetActive(true);
                    Car[0].CarNextCheckPointTransform.gameObject.SetActive(true);
				}
				else if(CurrentScreen == MenuScreens.RaceStart)
				{
					CurrentScreen = MenuScreens.RaceGo;
					SetCarToMainMenu(false);
				}
			}
            InterfaceHelpers.UpdateInterfacePlane(RacePlayButtonTransform, ButtonPosition, ButtonSize);
		}
	}
	
	/// <summary>
	/// Refreshes the detail level of every registered imposter.
	/// </summary>
	void UpdateImposters()
	{
        for (int i = 0; i < Imposters.Count; i++)
        {
            UpdateImposter(i);
        }
	}
	
	/// <summary>
	/// Instruction lines show only on RaceStart, spread evenly from 0.875 down to 0.125 of the
	/// screen height: with four lines the step is 0.25, giving 0.875, 0.625, 0.375 and 0.125.
	/// </summary>
	void UpdateInstructionTextPlanes()
	{
        for (int i = 0; i < InstructionLine.Count; i++)
        {
            InstructionLineTextPlane[i].tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.RaceStart);
            if (InstructionLineTextPlane[i].tPlane.gameObject.activeSelf)
            {
                float fStep = 0.75f / (InstructionLine.Count - 1);
                InstructionLineTextPlanePosition[i] = new Vector2(0.5f, (fStep * (InstructionLine.Count - 1 - i)) + 0.125f);
                InterfaceHelpers.UpdateInterfaceTextPlane(InstructionLineTextPlane[i], InstructionLineTextPlanePosition[i], new Vector2(InstructionTextPlaneSize, InstructionTextPlaneSize * ResolutionAspect));
            }
        }
	}
	
	/// <summary>
	/// Three finish lines at 0.875, 0.5 and 0.125. All show on RaceFinish, and the last one also
	/// shows on RaceChoosing when the current track has a best time.
	/// </summary>
	void UpdateFinishTextPlanes()
	{
        for (int i = 0; i < FinishTextLine.Count; i++)
        {
            if (i < FinishTextLine.Count - 1)
            {
                FinishTextLineTextPlane[i].tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.RaceFinish);
            }
            else
            {
                FinishTextLineTextPlane[i].tPlane.gameObject.SetActive(CurrentScreen == MenuScreens.RaceFinish || (CurrentScreen == MenuScreens.RaceChoosing && PlayerTime[Seed] != Mathf.Infinity));
            }
            if (FinishTextLineTextPlane[i].tPlane.gameObject.activeSelf)
            {
                float fStep = 0.75f / (FinishTextLine.Count - 1);
                FinishTextLineTextPlanePosition[i] = new Vector2(0.5f, (fStep * (FinishTextLine.Count - 1 - i)) + 0.125f);
                InterfaceHelpers.UpdateInterfaceTextPlane(FinishTextLineTextPlane[i], FinishTextLineTextPlanePosition[i], new Vector2(FinishTextTextPlaneSize, FinishTextTextPlaneSize * ResolutionAspect));
            }
        }
	}
	
	/// <summary>
	/// Per-frame driver. The order is: touch positions, reseeding with Seed, the screen-change
	/// effects, the buttons, the text planes, then on the Race screen the timer, car input, car
	/// updates, grass flattening and per-car colliders, and finally, unless paused, imposters,
	/// camera and sky. Because the effects run before the buttons, a screen change made by a button
	/// gets its effects at the start of the next frame.
	/// </summary>
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
		
		UpdateResolutionAspect();
		
        
        if (TouchControlInstantiated)
        {
            UpdateTouchPosition();
			TouchControl.UpdateActiveness(); // Must be before updating interface robot button(lagging bug fix)
            TouchControl.UpdateTouchControls();
		}

        // Reset every frame, so a track built this frame from a given Seed draws the same random
        // sequence every time.
        UnityEngine.Random.seed = Seed;

	    // The pause and finish effects fire only on frames where the screen differs from
	    // LastScreen.
	    if(Helpers.LastNotEqualCurrent<MenuScreens>(ref LastScreen, CurrentScreen))
		{
			UpdatePauseEffect();
			UpdateRaceFinishEffect();
		}

        UpdatePauseButton(); // Must be after updating interface robot button(lagging bug fix)
        
        UpdateRepeatButton();
        
        UpdateLeftButton();
        
        UpdateRightButton();
        
        UpdateHomeButton();
        
        UpdateRacePlayButton();
        UpdateGoProButton();
        UpdateGoButton();

        UpdateInstructionTextPlanes();
        UpdateFinishTextPlanes();
		// The checkpoint texts need a track, so they are skipped until one has been built.
		if(RaceSplineTransform != null)
		{
            UpdateCheckpointsWordTextPlane();
            UpdateCarCheckpointsCountTextPlane();
            UpdateCheckpointsCountTextPlane();
		}
        UpdateCarTimerTextPlane();
        UpdateTrackNumberTextPlane();
        UpdateCarChooseTextPlane();
        UpdateRaceChooseTextPlane();
        UpdateGoProTextPlane();
        UpdateGoTextPlane();
		
        UpdateSeedTextPlane();

        if (CurrentScreen == MenuScreens.Race)
        {
            // Level timer
            if (RaceSplineTransform != null)
            {
                // Time advances only on the Race screen, so pause and the screens before the start
                // do not count.
                Car[0].CarPassedSeconds += Time.deltaTime;
                int PassedSecondsInt = (int)Car[0].CarPassedSeconds;
                // The timer texture is redrawn only when the whole-second value changes.
                if (Helpers.LastNotEqualCurrent<int>(ref Car[0].LastCarSecondsInt, PassedSecondsInt))
                {
                    int CarPassedSecondsInt = GetSeconds(Car[0].CarPassedSeconds);
                    string CarPassedSecondsText = CarPassedSecondsInt.ToString();
					if(CarPassedSecondsInt < 10) { CarPassedSecondsText = "0" + CarPassedSecondsText; }
                    InterfaceHelpers.UpdateInterfaceTextTexture(CarTimerTextPlane, GetMinutes(Car[0].CarPassedSeconds) + ":" + CarPassedSecondsText, Color.white);
                }
                for (int i = 0; i < Car.Count; i++)
                {
                    UpdateCarInput(i);
                }
            }
			
            for (int i = 0; i < Car.Count; i++)
            {
                if (!Car[i].cExternalInput)
                {
                    Helpers.LookAtCameraWithConstantView(ref Car[i].CarNextCheckPointTransform, Camera.main);
                }
                // Функции автомобиля
                UpdateCar(i);

                // Forced render material parameters
                if (i == 0)
                {
                    // Player position in xyz and CarInteractionDistance in w, passed as
                    // _FlatteningPos to both grass materials and the bush material.
                    Vector4 FlatteningPos = new Vector4(Car[i].cTransform.position.x, Car[i].cTransform.position.y, Car[i].cTransform.position.z, CarInteractionDistance);
                    GrassColor1Material.SetVector("_FlatteningPos", FlatteningPos);
                    GrassColor2Material.SetVector("_FlatteningPos", FlatteningPos);
                    BushMaterial.SetVector("_FlatteningPos", FlatteningPos);
                }

                if (!Car[i].cExternalInput)
                {
                    // Square tracking runs only for physics cars, which have entries in the
                    // per-car square lists. Neighbour lists are rebuilt only on a square change,
                    // while the nearest tree and animal colliders update every frame.
                    CarSquareNumber[i] = GetSquareNumber(Car[i].cTransform.position);
                    if (LastCarSquareNumber[i] != CarSquareNumber[i])
                    {
                        LastCarSquareNumber[i] = CarSquareNumber[i];
                        // Trees
                        UpdateTreesNumbersListInCarSquares(i);
                        // Animals
                        UpdateAnimalsNumbersListInCarSquares(i);
                    }
                    // Trees
                    UpdateTreeCollider(i);
                    // Animals
                    UpdateAnimalCollider(i);
                }
            }

            UpdateRaceSpline();
        }

        // Skipped while paused, so detail levels, camera and sky stay as they were.
        if (CurrentScreen != MenuScreens.Pause)
		{
            UpdateImposters();

			// The three menu screens use the angled menu view; RaceStart and the later screens use
			// the chase view.
			UpdateCamera(0, (CurrentScreen == MenuScreens.MainMenu || CurrentScreen == MenuScreens.CarChoosing || CurrentScreen == MenuScreens.RaceChoosing));
			UpdateSky();
        }
    }

    // Imposter parameters
    public static void UpdateImposter(int itn)
    {
        // Picks imposter itn's detail level from its distance to the main camera: Lod_High below
        // half its distance when it has one, Lod_0 below the full distance otherwise, and Lod_1 at
        // or beyond it. Example, a tree at 125: high below 62.5, Lod_0 from 62.5 to 125, Lod_1
        // from 125; grass at 150 has no high part, so Lod_0 shows below 150.
        float d = Vector3.Distance(Imposters[itn].position, Camera.main.transform.position);

        float distanceThresholdLOD1 = ImpostersLodDistance[itn] * 0.5f;
        float distanceThresholdLOD2 = ImpostersLodDistance[itn];

        bool HasLodHigh = ImpostersLodHigh[itn] != null;
        bool ShowLodHigh = d < distanceThresholdLOD1;
        bool ShowLod0 = (!HasLodHigh || !ShowLodHigh) && d < distanceThresholdLOD2;
        bool ShowLod1 = d >= distanceThresholdLOD2;

        if(HasLodHigh) ImpostersLodHigh[itn].SetActive(ShowLodHigh);
        ImpostersLod0[itn].SetActive(ShowLod0);
        if(ImpostersLod1[itn] != null) ImpostersLod1[itn].SetActive(ShowLod1);
    }


    // Terrain parameters
    public static float GetTerrainSquareSize()
    {
        // 768 / 32 = 24 units per generated terrain cell.
        return (float)TerrainSize / (float)TerrainResolution;
    }

    /// <summary>
    /// Creates the terrain object, with either a mesh loaded from Resources or a generated random
    /// height grid that is passed to Helpers.MeshToFile with an .obj path. Either way it gets the
    /// ground material tiled every 24 units, the Terrain layer, a shift by half the terrain size,
    /// and a mesh collider that every terrain raycast uses. Must run before anything is placed on
    /// the terrain.
    /// </summary>
    public static void InstantiateTerrain(bool Load)
    {
        Mesh mesh = new Mesh();
        gTerrain = new GameObject("Terrain").transform;
		
        MeshFilter mf = gTerrain.gameObject.AddComponent<MeshFilter>();
        gTerrain.gameObject.AddComponent<MeshRenderer>();

        if(Load)
        {
	        // The loaded mesh is the shared mesh of the prefab's first child mesh filter; the
	        // temporary instance is destroyed and the mesh kept.
	        GameObject TerrainObject = Instantiate(Resources.Load("Meshes/Terrain")) as GameObject;
            mesh = TerrainObject.GetComponentInChildren<MeshFilter>().sharedMesh;
			Destroy(TerrainObject);
	
            gTerrain.GetComponent<MeshFilter>().sharedMesh = mesh;
		}
		else
		{
	        // 33 vertices per side for 32 cells: 1089 vertices and 32 × 32 × 6 = 6144 triangle
	        // indices.
	        int TRs = TerrainResolution + 1;
	
	        int vl = TRs * TRs;
	        Vector3[] v = new Vector3[vl];
	        Vector2[] u = new Vector2[vl];
	
	        int[] tr = new int[(TRs - 1) * (TRs - 1) * 6];
	
	        float TSq = GetTerrainSquareSize();
	
	        float LastVertexIndex = TRs - 1;
	        int CellsPerSide = TRs - 1;
	        int DiagonalStep = TRs + 1;
	
			float Height = 0f;
	        for (int z = 0; z < TRs; z++)
	        {
	            for (int x = 0; x < TRs; x++)
	            {
	                int i = z * TRs + x; // vertices index
	                // Heights are random between 0 and TerrainMaxHeight; UVs run from 0 to 1
	                // across the grid.
	                Height = UnityEngine.Random.Range(0f, 1f) * TerrainMaxHeight;
	                v[i] = new Vector3(x * TSq, Height, z * TSq);
	                u[i] = new Vector2(x / LastVertexIndex, z / LastVertexIndex);
	
	                if (z < CellsPerSide && x < CellsPerSide)
	                {
	                    int i1 = i + DiagonalStep;
	                    // Six indices per grid cell: two triangles sharing the diagonal from i to
	                    // i + TRs + 1, clockwise from above so the ground faces up.
	                    int j = (z * CellsPerSide + x) * 6;
	                    tr[j] = i;
	                    tr[j + 1] = i + TRs;
	                    tr[j + 2] = i1;
	                    tr[j + 3] = i + 1;
	                    tr[j + 4] = i;
	                    tr[j + 5] = i1;
	                }
	                // Appended row by row along Z, the same order as the vertex array.
	                TerrainBasePointHeight.Add(Height);
	            }
	        }
	        mesh.MarkDynamic();
	        mesh.vertices = v;
	        mesh.uv = u;
	        mesh.triangles = tr;
			mesh.Optimize();
			mesh.RecalculateBounds();
            mf.sharedMesh = mesh;
	
	        gTerrain.renderer.material = new Material(Shader.Find("Diffuse"));
	        
			Helpers.MeshToFile(mf, "Assets/Resources/Meshes/Terrain.obj", "Terrain");
		}
		
        TerrainMaterial = Resources.Load("Materials/Ground") as Material;
		// 768 / 24 = 32 texture repeats across the terrain.
		float TextureTiles = TerrainSize / 24f;
        TerrainMaterial.SetTextureScale("_MainTex", new Vector2(TextureTiles, TextureTiles));
        TerrainMaterial.color = TerrainColor;
        gTerrain.renderer.sharedMaterial = TerrainMaterial;

        gTerrain.gameObject.layer = TerrainLayer;
        // For the generated grid, whose vertices start at 0, this centres the terrain on the
        // origin, from -384 to 384.
        gTerrain.position = new Vector3(-TerrainSizeHalf, 0f, -TerrainSizeHalf);

        MeshCollider mc = gTerrain.gameObject.AddComponent<MeshCollider>();
        mc.sharedMesh = mesh;
    }
	
	/// <summary>
	/// Creates the one movable tree collider for a physics car, kinematic with all motion frozen,
	/// parked at (768, 0, 768) outside the terrain until UpdateTreeCollider moves it.
	/// </summary>
	public static void InstantiateTreeCollider(int CarNumber)
	{
        Car[CarNumber].TreeCollider = new GameObject("Car" + CarNumber.ToString() + "_TreeCollider").transform;
        Car[CarNumber].TreeMeshCollider = Car[CarNumber].TreeCollider.gameObject.AddComponent<MeshCollider>();
        Rigidbody Rb = Car[CarNumber].TreeCollider.gameObject.AddComponent<Rigidbody>();
        Rb.useGravity = false;
        Rb.constraints = RigidbodyConstraints.FreezeAll;
        Rb.isKinematic = true;
        Car[CarNumber].TreeCollider.position = new Vector3(TerrainSize, 0f, TerrainSize);
	}
	
	/// <summary>
	/// Same as InstantiateTreeCollider, for the animal collider that UpdateAnimalCollider moves.
	/// </summary>
	public static void InstantiateAnimalCollider(int CarNumber)
	{
        Car[CarNumber].AnimalCollider = new GameObject("Car" + CarNumber.ToString() + "_AnimalCollider").transform;
        Car[CarNumber].AnimalMeshCollider = Car[CarNumber].AnimalCollider.gameObject.AddComponent<MeshCollider>();
        Rigidbody Rb = Car[CarNumber].AnimalCollider.gameObject.AddComponent<Rigidbody>();
        Rb.useGravity = false;
        Rb.constraints = RigidbodyConstraints.FreezeAll;
        Rb.isKinematic = true;
        Car[CarNumber].AnimalCollider.position = new Vector3(TerrainSize, 0f, TerrainSize);
	}
	
	/// <summary>
	/// Starts a batch holding object obn and its vertex count.
	/// </summary>
	public static GameObjectsBatch GetNewGameObjectsBatch(int obn, int ObjectToBatchVertsCount)
	{
		GameObjectsBatch GB = new GameObjectsBatch();
		GB.ObjectsNumbersList = new List<int>();
		GB.ObjectsNumbersList.Add(obn);
		GB.VertsCount += ObjectToBatchVertsCount;
		return GB;
	}
	
	/// <summary>
	/// Adds object obn and its vertices to an existing batch.
	/// </summary>
	public static void AddToGameObjectsBatch(GameObjectsBatch gb, int obn, int ObjectToBatchVertsCount)
	{
		gb.ObjectsNumbersList.Add(obn);
		gb.VertsCount += ObjectToBatchVertsCount;
	}
	
	/// <summary>
	/// Groups the objects first-fit into batches whose total vertex count stays at or below 65535,
	/// the 16-bit mesh index limit. Each group is parented under a new object named tbn below
	/// parentTransform and merged with material m. Example: meshes of 40000, 30000 and 20000
	/// vertices give batch 0 with the first and third (60000) and batch 1 with the second. Every
	/// object needs a MeshFilter with a shared mesh.
	/// </summary>
	public static List<Transform> BatchObjectParts(string tbn, List<Transform> ObjectsToBatches, Transform parentTransform, Material m)
	{
		List<Transform> tTransforms = new List<Transform>();
		int MaxVerticesCountPerObject = 65535;
		List<GameObjectsBatch> gb = new List<GameObjectsBatch>();
		
		for(int i = 0; i < ObjectsToBatches.Count; i++)
		{
			int ObjectToBatchVertsCount = ObjectsToBatches[i].GetComponent<MeshFilter>().sharedMesh.vertexCount;
			
			bool added = false;
			for(int j = 0; j < gb.Count; j++)
			{
				int GBVertsCount = gb[j].VertsCount + ObjectToBatchVertsCount;
				if(GBVertsCount <= MaxVerticesCountPerObject)
				{
					added = true;
					AddToGameObjectsBatch(gb[j], i, ObjectToBatchVertsCount);
					break;
				}
			}
			if(!added)
			{
				gb.Add(GetNewGameObjectsBatch(i, ObjectToBatchVertsCount));
			}
		}
		
		for(int i = 0; i < gb.Count; i++)
		{
			gb[i].bTransform = new GameObject(tbn).transform;
			gb[i].bTransform.parent = parentTransform;
			
			for(int j = 0; j < gb[i].ObjectsNumbersList.Count; j++)
			{
				ObjectsToBatches[gb[i].ObjectsNumbersList[j]].parent = gb[i].bTransform;
			}
			
			Helpers.CombineChildren(gb[i].bTransform, m);
			tTransforms.Add(gb[i].bTransform);
		}
		
		return tTransforms;
	}


	/// <summary>
	/// Builds the finish flag: a kinematic cylinder pole 0.08 thick and 3.6 tall (the cylinder
	/// primitive is 2 units tall, so its Y scale is 1.8), with a cloth child that uses a 1.2 by 1.6
	/// plane mesh and wind parameters. It is parked 768 below the origin until InstantiateRace
	/// places it.
	/// </summary>
	public static void InstantiateFinishFlag()
	{
		FinishFlag = GameObject.CreatePrimitive(PrimitiveType.Cylinder).transform;
		FinishFlag.name = "FinishFlag";
		Rigidbody Rb = FinishFlag.gameObject.AddComponent<Rigidbody>();
		Rb.isKinematic = true;
        FinishFlag.localScale = new Vector3(FinishFlagThickness, FinishFlagHeight * 0.5f, FinishFlagThickness);
		
		Material fm = Resources.Load("Materials/FinishFlag") as Material;
        FinishFlag.renderer.material = fm;
		
		Transform FinishFlagCloth = new GameObject("FinishFlagCloth").transform;
		FinishFlagCloth.localEulerAngles = new Vector3(0f, 0f, 90f);
        FinishFlagCloth.localPosition = new Vector3(0f, FinishFlag.localScale.y - (FinishFlagClothHeight * 0.5f), 0f);
		FinishFlagCloth.parent = FinishFlag;
		// The cloth's scale is built from the reciprocal of the pole's scale, turned by the
		// cloth's own rotation.
		Vector3 ffcW = FinishFlagCloth.localRotation * new Vector3(1f / FinishFlag.localScale.x, 1f / FinishFlag.localScale.y, 1f / FinishFlag.localScale.z);
        FinishFlagCloth.localScale = ffcW;
		MeshFilter ffcmf = FinishFlagCloth.gameObject.AddComponent<MeshFilter>();
		FinishFlagCloth.gameObject.AddComponent<MeshRenderer>();
		
		Material ffcm = Resources.Load("Materials/FinishFlagCloth") as Material;
		FinishFlagCloth.renderer.material = ffcm;
		ffcm.SetFloat("WindDistance", 100f);
        ffcm.SetFloat("WindForce", 0.4f);
		
		Mesh ffcmm = Helpers.InstantiatePlaneMesh(FinishFlagClothHeight, 1.6f, 6, 8, Helpers.AnchorPoint.BottomHalf);
		
		ffcmf.sharedMesh = ffcmm;
		
		FinishFlag.position = new Vector3(0f, -TerrainSize, 0f);
	}
    /// <summary>
    /// Scatters 20 by 20 trees, one per 38.4-unit cell, each of a random type out of four, with
    /// jitter of up to ±9.6 on both axes, a random yaw, the terrain tilt, and an imposter
    /// registration that includes a high-detail part. The first instance of each type supplies that
    /// type's bounds, height and bark collider mesh. Each tree is recorded in Trees with its Lod_0
    /// transform, type and grid square for the collider lookups.
    /// </summary>
    public static void InstantiateTrees() // Trees
    {
        List<GameObject> TreePrefabs = new List<GameObject>();

        TreePrefabs.Add(Resources.Load("Prefabs/Imposters/SmallSavannaA_Imposter") as GameObject);
        TreePrefabs.Add(Resources.Load("Prefabs/Imposters/SmallSavannaB_Imposter") as GameObject);
        TreePrefabs.Add(Resources.Load("Prefabs/Imposters/TreeAcaciaA_Imposter") as GameObject);
        TreePrefabs.Add(Resources.Load("Prefabs/Imposters/TreeAcaciaB_Imposter") as GameObject);

        TreeBarkMaterial = Resources.Load("Materials/TreeBark") as Material;
		TreeLeavesMaterial = Resources.Load("Materials/TreeLeaves") as Material;
		
		TreeLeavesMaterial.SetFloat("WindDistance", TreesLodDistance * 0.5f);
        TreeLeavesMaterial.SetFloat("WindForce", TreesWindForce);
        TreeLeavesMaterial.SetFloat("FlatteningMultiplier", TreesFlatteningMultiplier);
		
		TreeBarkMesh = new Mesh[TreePrefabs.Count];
		
		float q = (float)TerrainSize / TreesRowCount; // Шаг расстановки
		float rq = q * 0.5f; // Подстроечный шаг
		Vector3 TSH = new Vector3(TerrainSizeHalf, 0f, TerrainSizeHalf); // Смещение терраина
		
		TreesTransform = new GameObject("Trees").transform;
		Bounds[] TreesBounds = new Bounds[TreePrefabs.Count];
		float[] TreesHeight = new float[TreePrefabs.Count];
		for (int i = 0; i < TreesRowCount; i++)
		{
	        for (int j = 0; j < TreesRowCount; j++)
	        {
	            // Случайное дерево
	            int ns = UnityEngine.Random.Range(0, TreePrefabs.Count);
	            Transform t = (Instantiate(TreePrefabs[ns]) as GameObject).transform;
				ImpostersClasses ic = ImpostersClasses.Tree1;
				if(ns == 1) { ic = ImpostersClasses.Tree2; }
				else if(ns == 2) { ic = ImpostersClasses.Tree3; }
				else if(ns == 3) { ic = ImpostersClasses.Tree4; }
				// Must come before the Trees entry below, which takes the Lod_0 just appended to
				// ImpostersLod0.
				AddImposter(t, TreesLodDistance, ic, true);
				if(TreesHeight[ns] <= 0f)
				{
					// Bounds of the first renderer of a fresh instance not yet placed; reused for
					// every later tree of the same type.
					TreesBounds[ns] = t.GetComponentInChildren<Renderer>().bounds;
					TreesHeight[ns] = TreesBounds[ns].size.y;
				}
	            // Случайное смещение по обеим осям
	            float rd = UnityEngine.Random.Range(-0.5f, 0.5f) * rq;
	            Vector3 p = new Vector3((j + 0.5f) * q + rd, 0f, (i + 0.5f) * q + rd) - TSH;
	            float r1 = UnityEngine.Random.Range(0f, 360f);
				
	            Trees.Add(new BatchElementClass());
	            Trees[Trees.Count - 1].tTransform = ImpostersLod0[ImpostersLod0.Count - 1].transform;
				Trees[Trees.Count - 1].tHeight = TreesHeight[ns];
				
                SetTransformOnTerrain(t, p, Trees[Trees.Count - 1].tHeight, true, true, TreesBounds[ns]);
				
				Trees[Trees.Count - 1].tTypeNumber = ns;
				// The square is taken from the planned point p, not from the final tilted
				// position.
				Trees[Trees.Count - 1].SquareNumber = GetSquareNumber(p);
				
				t.Rotate(Vector3.up, r1, Space.Self);
				
				if(TreeBarkMesh[ns] == null)
				{
					TreeBarkMesh[ns] = t.FindChild("Lod_0").FindChild("Bark").GetComponent<MeshFilter>().sharedMesh;
				}
				
                t.FindChild("Lod_0").FindChild("Bark").GetComponentInChildren<Renderer>().material = TreeBarkMaterial;
                t.FindChild("Lod_High").FindChild("Leaves").GetComponentInChildren<Renderer>().material = TreeLeavesMaterial;
				// The high-detail part starts hidden; UpdateImposter turns it on near the camera.
				t.FindChild("Lod_High").gameObject.SetActive(false);
				
				t.parent = TreesTransform;
	        }
		}
    }

    /// <summary>
    /// Scatters 16 by 16 bushes, one per 48-unit cell, with jitter of up to ±12 on both axes, a
    /// random yaw and the terrain tilt, each registered as a Bush imposter with BushMaterial on its
    /// Lod_0. The height passed is -0.15, which sets each pivot 0.075 below the ground.
    /// </summary>
    public static void InstantiateBushes()
    {
        List<GameObject> BushPrefabs = new List<GameObject>();

        BushPrefabs.Add(Resources.Load("Prefabs/Imposters/Bush_Imposter") as GameObject);
		
		BushMaterial = Resources.Load("Materials/Bush") as Material;
		
		BushMaterial.SetFloat("WindDistance", BushesLodDistance * 0.5f);
        BushMaterial.SetFloat("WindForce", BushesWindForce);
        BushMaterial.SetFloat("FlatteningMultiplier", BushesFlatteningMultiplier);
		
		float q = (float)TerrainSize / BushesRowCount; // Шаг расстановки
		float rq = q * 0.5f; // Подстроечный шаг
		Vector3 TSH = new Vector3(TerrainSizeHalf, 0f, TerrainSizeHalf); // Смещение терраина
		
        BushesTransform = new GameObject("Bushes").transform;
        Bushes1Transform = new GameObject("BushPrefabs").transform;
        List<Transform> BushesTransforms = new List<Transform>();
		Bounds[] BushesBounds = new Bounds[BushPrefabs.Count];
		float[] BushesHeight = new float[BushPrefabs.Count];
        for (int i = 0; i < BushesRowCount; i++)
        {
            for (int j = 0; j < BushesRowCount; j++)
            {
                int ns = 0;
                Transform t = (Instantiate(BushPrefabs[ns]) as GameObject).transform;
				AddImposter(t, BushesLodDistance, ImpostersClasses.Bush, false);
				if(BushesHeight[ns] <= 0f)
				{
					BushesBounds[ns] = Helpers.GetSummaryBoundsOfAllObjectRenderers(t, true);
					BushesHeight[ns] = BushesBounds[ns].size.y * 0.75f;
				}
                // Случайное смещение по обеим осям
                float rd = UnityEngine.Random.Range(-0.5f, 0.5f) * rq;
                Vector3 p = new Vector3((j + 0.5f) * q + rd, 0f, (i + 0.5f) * q + rd) - TSH;
                float r1 = UnityEngine.Random.Range(0f, 360f);
                SetTransformOnTerrain(t, p, -0.15f, false, true, BushesBounds[ns]);

                t.Rotate(Vector3.up, r1, Space.Self);

                t.FindChild("Lod_0").renderer.sharedMaterial = BushMaterial;
                
                BushesTransforms.Add(t);
                
                t.parent = BushesTransform;
            }
        }
        Bushes1Transform.parent = BushesTransform;
    }
	
	// TerrainObj addings
	
	public static CapsuleCollider AddCapsuleCollider(Transform t, Vector3 center, float radius, float height, int direction, bool kinematic = true)
	{
        // Adds a capsule with the given centre, radius, height and axis (0 for X, 1 for Y, 2 for
        // Z) to t, together with a rigidbody that is kinematic unless asked otherwise.
        CapsuleCollider Collider = t.gameObject.AddComponent<CapsuleCollider>();
		Collider.center = center;
		Collider.radius = radius;
		Collider.height = height;
		Collider.direction = direction;
        Rigidbody r = t.gameObject.AddComponent<Rigidbody>();
        r.isKinematic = kinematic;
		return Collider;
	}
	
	/// <summary>
	/// Appends t to every parallel imposter list at the same index. t must have Lod_0 and Lod_1
	/// children, and a Lod_High child when LodHigh is true; otherwise null is stored for the high
	/// part.
	/// </summary>
	public static void AddImposter(Transform t, float d, ImpostersClasses c, bool LodHigh)
	{
        Imposters.Add(t);
		ImpostersLod0.Add(t.FindChild("Lod_0").gameObject);
        ImpostersLod1.Add(t.FindChild("Lod_1").gameObject);
		ImpostersLodHigh.Add(LodHigh ? t.FindChild("Lod_High").gameObject : null);
        ImpostersLodDistance.Add(d);
        ImposterClass.Add(c);
	}

    /// <summary>
    /// Scatters 8 by 8 animals, one per 96-unit cell with jitter of up to ±24, each an elephant or
    /// a rhinoceros at random. Each gets capsule colliders on its Lod_High skeleton bones (body,
    /// head, lower legs, hands, and one more bone for the elephant), an imposter registration with
    /// a high-detail part, and an entry in Animals for the collider lookups. The collider meshes
    /// per type come from throwaway instances created first.
    /// </summary>
    public static void InstantiateAnimals()
    {
        List<GameObject> AnimalPrefabs = new List<GameObject>();

        AnimalPrefabs.Add(Resources.Load("Prefabs/Imposters/Elephant_Imposter") as GameObject);
        AnimalPrefabs.Add(Resources.Load("Prefabs/Imposters/Rhinoceros_Imposter") as GameObject);
		
		AnimalColliderMesh = new Mesh[AnimalPrefabs.Count];
		
		GameObject ElephantObject = Instantiate(AnimalPrefabs[0]) as GameObject;
		AnimalColliderMesh[0] = ElephantObject.GetComponentInChildren<MeshFilter>().mesh;
		Destroy(ElephantObject);
		
		GameObject RhinocerosObject = Instantiate(AnimalPrefabs[1]) as GameObject;
		AnimalColliderMesh[1] = RhinocerosObject.GetComponentInChildren<MeshFilter>().mesh;
		Destroy(RhinocerosObject);
		
		float q = (float)TerrainSize / AnimalsRowCount; // Шаг расстановки
		float rq = q * 0.5f; // Подстроечный шаг
		Vector3 TSH = new Vector3(TerrainSizeHalf, 0f, TerrainSizeHalf); // Смещение терраина
		
		AnimalsTransform = new GameObject("Animals").transform;
        List<Transform> ElephantsTransforms = new List<Transform>();
        List<Transform> RhinocerosTransforms = new List<Transform>();
		float[] AnimalsHeight = new float[AnimalPrefabs.Count];
        for (int i = 0; i < AnimalsRowCount; i++)
        {
            for (int j = 0; j < AnimalsRowCount; j++)
            {
                // Случайное животное
                int ns = UnityEngine.Random.Range(0, AnimalPrefabs.Count);
                Transform t = (Instantiate(AnimalPrefabs[ns]) as GameObject).transform;
				AddImposter(t, AnimalsLodDistance, (ns == 0) ? ImpostersClasses.Elephant : ImpostersClasses.Rhinoceros, true);
                if (ns == 0)
                {
                    Transform ETransformB = t.FindChild("Lod_High").FindChild("ELEPHANT_");
                    Transform EPelvis = ETransformB.FindChild("ELEPHANT_ Pelvis");
                    Transform ESpine = EPelvis.FindChild("ELEPHANT_ Spine");
                    Transform ESpine1 = ESpine.FindChild("ELEPHANT_ Spine1");
                    Transform ENeck = ESpine1.FindChild("ELEPHANT_ Neck");
                    Transform ENeck1 = ENeck.FindChild("ELEPHANT_ Neck1");
                    Transform EHead = ENeck1.FindChild("ELEPHANT_ Head");
                    Transform EHair = EHead.FindChild("ELEPHANT_ Queue de cheval 1").FindChild("ELEPHANT_ Queue de cheval 11").FindChild("ELEPHANT_ Queue de cheval 12").FindChild("ELEPHANT_ Queue de cheval 13").FindChild("ELEPHANT_ Queue de cheval 14").FindChild("ELEPHANT_ Queue de cheval 15");
                    Transform ELThigh = ESpine.FindChild("ELEPHANT_ L Thigh");
                    Transform ELCalf = ELThigh.FindChild("ELEPHANT_ L Calf");
                    Transform ERThigh = ESpine.FindChild("ELEPHANT_ R Thigh");
                    Transform ERCalf = ERThigh.FindChild("ELEPHANT_ R Calf");
                    Transform EClavicleL = ENeck.FindChild("ELEPHANT_ L Clavicle");
                    Transform ELUpperArm = EClavicleL.FindChild("ELEPHANT_ L UpperArm");
                    Transform EForearmL = ELUpperArm.FindChild("ELEPHANT_ L Forearm");
                    Transform EHandL = EForearmL.FindChild("ELEPHANT_ L Hand");
                    Transform EClavicleR = ENeck.FindChild("ELEPHANT_ R Clavicle");
                    Transform ERUpperArm = EClavicleR.FindChild("ELEPHANT_ R UpperArm");
                    Transform EForearmR = ERUpperArm.FindChild("ELEPHANT_ R Forearm");
                    Transform EHandR = EForearmR.FindChild("ELEPHANT_ R Hand");
                    AddCapsuleCollider(ESpine1,  new Vector3(0.67f, 0f, 0f),           1.19f, 4.24f, 0, true);
                    AddCapsuleCollider(EHead,    new Vector3(0.08f, -0.09f, 0f),     0.85f, 0.87f, 1, true);
                    AddCapsuleCollider(ELCalf,   new Vector3(-0.55f, 0.08f, 0.05f),    0.28f, 1.45f, 0, true);
                    AddCapsuleCollider(ERCalf,   new Vector3(-0.55f, 0.08f, 0.05f),    0.28f, 1.45f, 0, true);
                    AddCapsuleCollider(EHandL,   new Vector3(0.15f, 0f, 0f),     0.28f, 1.45f, 0, true);
                    AddCapsuleCollider(EHandR,   new Vector3(0.15f, 0f, 0f),     0.28f, 1.45f, 0, true);
                    AddCapsuleCollider(EHair,    new Vector3(-0.1f, 0f, 0f),       0.2f, 1.5f,  0, true);
                }
                else if (ns == 1)
                {
                    Transform RTransformB = t.FindChild("Lod_High").FindChild("RHINOCEROS_");
                    Transform RPelvis = RTransformB.FindChild("RHINOCEROS_ Pelvis");
                    Transform RSpine = RPelvis.FindChild("RHINOCEROS_ Spine");
                    Transform RSpine1 = RSpine.FindChild("RHINOCEROS_ Spine1");
                    Transform RNeck = RSpine1.FindChild("RHINOCEROS_ Neck");
                    Transform RNeck1 = RNeck.FindChild("RHINOCEROS_ Neck1");
                    Transform RNeck2 = RNeck1.FindChild("RHINOCEROS_ Neck2");
                    Transform RHead = RNeck2.FindChild("RHINOCEROS_ Head");
                    Transform RLThigh = RSpine.FindChild("RHINOCEROS_ L Thigh");
                    Transform RLCalf = RLThigh.FindChild("RHINOCEROS_ L Calf");
                    Transform RRThigh = RSpine.FindChild("RHINOCEROS_ R Thigh");
                    Transform RRCalf = RRThigh.FindChild("RHINOCEROS_ R Calf");
                    Transform RClavicleL = RNeck.FindChild("RHINOCEROS_ L Clavicle");
                    Transform RLUpperArm = RClavicleL.FindChild("RHINOCEROS_ L UpperArm");
                    Transform RForearmL = RLUpperArm.FindChild("RHINOCEROS_ L Forearm");
                    Transform RHandL = RForearmL.FindChild("RHINOCEROS_ L Hand");
                    Transform RClavicleR = RNeck.FindChild("RHINOCEROS_ R Clavicle");
                    Transform RRUpperArm = RClavicleR.FindChild("RHINOCEROS_ R UpperArm");
                    Transform RForearmR = RRUpperArm.FindChild("RHINOCEROS_ R Forearm");
                    Transform RHandR = RForearmR.FindChild("RHINOCEROS_ R Hand");
                    AddCapsuleCollider(RSpine1,  new Vector3(0.15f, 0.04f, 0f),      0.67f, 3.18f, 0, true);
                    AddCapsuleCollider(RHead,    new Vector3(-0.06f, 0.1f, 0f),      0.35f, 1.8f,  1, true);
                    AddCapsuleCollider(RLCalf,   new Vector3(-0.2f, 0.08f, 0.03f),  0.2f, 1.1f,  0, true);
                    AddCapsuleCollider(RRCalf,   new Vector3(-0.2f, 0.08f, 0.03f),  0.2f, 1.1f,  0, true);
                    AddCapsuleCollider(RHandL,   new Vector3(0.15f, 0f, 0f),        0.2f, 1.1f,  0, true);
                    AddCapsuleCollider(RHandR,   new Vector3(0.15f, 0f, 0f),        0.2f, 1.1f,  0, true);
                }
				if(AnimalsHeight[ns] <= 0f)
				{
					Bounds tBounds = t.GetComponentInChildren<Renderer>().bounds;
					AnimalsHeight[ns] = tBounds.size.y;
                }
                // Случайное смещение по обеим осям
                float rd = UnityEngine.Random.Range(-0.5f, 0.5f) * rq;
                Vector3 p = new Vector3((j + 0.5f) * q + rd, 0f, (i + 0.5f) * q + rd) - TSH;
                float r1 = UnityEngine.Random.Range(0f, 360f);
				
                Animals.Add(new BatchElementClass());
                Animals[Animals.Count - 1].tTransform = ImpostersLod0[ImpostersLod0.Count - 1].transform;
				Animals[Animals.Count - 1].tHeight = AnimalsHeight[ns];
					
                // No bounds are passed, so they are measured after the animal has been moved.
                SetTransformOnTerrain(t, p, Animals[Animals.Count - 1].tHeight, true, true);
					
				Animals[Animals.Count - 1].tTypeNumber = ns;
				Animals[Animals.Count - 1].SquareNumber = GetSquareNumber(p);
					
				t.Rotate(Vector3.up, r1, Space.Self);
				
				if (ns == 0) { ElephantsTransforms.Add(t); }
                else { RhinocerosTransforms.Add(t); }

                t.parent = AnimalsTransform;
            }
        }
    }
    /// <summary>
    /// Casts straight down against the terrain collider alone, from TerrainRaycastHeight at p's X
    /// and Z. Points outside the ±384 square skip the cast and return a default hit, whose point is
    /// the origin and whose normal is zero.
    /// </summary>
    public static RaycastHit GetTerrainRaycastHitAtPoint(Vector3 p)
    {
        RaycastHit hit = new RaycastHit();
		if(p.x >= -TerrainSizeHalf && p.x <= TerrainSizeHalf && p.z >= -TerrainSizeHalf && p.z <= TerrainSizeHalf)
		{
	        Ray ray = new Ray();
	        ray.origin = new Vector3(p.x, TerrainRaycastHeight, p.z);
	        ray.direction = Vector3.down;

    	    gTerrain.collider.Raycast(ray, out hit, TerrainRaycastDistance);
		}
        return hit;
    }
    public static Quaternion GetTerrainRaycastHitRotationAtPoint(RaycastHit hit)
    {
        return Quaternion.FromToRotation(Vector3.up, hit.normal);
    }
    /// <summary>
    /// Height from a fresh raycast; 0 for points outside the terrain square.
    /// </summary>
    public static float GetTerrainHeightAtPoint(Vector3 p)
    {
        RaycastHit hit = GetTerrainRaycastHitAtPoint(p);

        return GetTerrainHeightAtPoint(hit);
    }
    public static float GetTerrainHeightAtPoint(RaycastHit hit)
    {
        return hit.point.y;
    }
    /// <summary>
    /// Keeps the hit's X and Z, so a default hit gives X and Z of 0.
    /// </summary>
    public static Vector3 GetVector3WithTerrainHeight(RaycastHit hit, float OffsetY)
    {
        return new Vector3(hit.point.x, GetTerrainHeightAtPoint(hit) + OffsetY, hit.point.z);
    }
    /// <summary>
    /// Keeps p's own X and Z and replaces only Y.
    /// </summary>
    public static Vector3 GetVector3WithTerrainHeight(Vector3 p, float OffsetY)
    {
        return new Vector3(p.x, GetTerrainHeightAtPoint(p) + OffsetY, p.z);
    }
    /// <summary>
    /// 768 / 32 = 24 units per collision square.
    /// </summary>
    public static float GetSquareSize()
    {
        return (float)TerrainSize / (float)SectorsResolution;
    }
    /// <summary>
    /// Row-major square index of p. It measures from the terrain's (-384, -384) corner, turns each
    /// axis into a column or row with Helpers.FracInverted and the square size, and returns Z × 32
    /// + X.
    /// </summary>
    public static int GetSquareNumber(Vector3 p)
    {
        Vector3 TSH = new Vector3(TerrainSizeHalf, 0f, TerrainSizeHalf);
        Vector3 FromCorner = p + TSH;
        float SquareSize = GetSquareSize();
        int SquareX = Mathf.FloorToInt(Helpers.FracInverted(FromCorner.x, SquareSize) / SquareSize);
        int SquareZ = Mathf.FloorToInt(Helpers.FracInverted(FromCorner.z, SquareSize) / SquareSize);
        return SquareZ * SectorsResolution + SquareX;
    }
    /// <summary>
    /// Column of a square number: 70 % 32 = 6.
    /// </summary>
    public static int GetSquareXNumber(int n)
    {
        return n % SectorsResolution;
    }
    /// <summary>
    /// Row of a square number: (70 - 6) / 32 = 2.
    /// </summary>
    public static int GetSquareZNumber(int n)
    {
        return (n - GetSquareXNumber(n)) / SectorsResolution;
    }
    /// <summary>
    /// World centre of square n on X and Z: square 0 gives (12, 0, 12) - (384, 0, 384) = (-372, 0,
    /// -372).
    /// </summary>
    public static Vector3 GetSquareCenter(int n)
    {
        Vector3 TSH = new Vector3(TerrainSizeHalf, 0f, TerrainSizeHalf);
        int SquareX = GetSquareXNumber(n);
        int SquareZ = GetSquareZNumber(n);
        float SquareSize = GetSquareSize();
        float x = ((SquareX + 0.5f) * SquareSize);
        float z = ((SquareZ + 0.5f) * SquareSize);
        return new Vector3(x, 0f, z) - TSH;
    }
}
