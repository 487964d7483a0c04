/*
 * Lays a grid over the ground and instantiates prefabs from Resources at planned cell positions.
 * Start sizes the cells from the ground scale plus a border and optionally spawns a visualizer per
 * cell. It then calls LoadLevel, which plans, places and sets isPanAndZoom for CameraControl.
 * Planning adds a tree ring and fixed decor only on the initial call, then items gated by Settings
 * level and difficulty. groundAssets is never cleared and duplicates are skipped at both steps, so
 * repeat calls add only new assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOrganizer : MonoBehaviour {

	public GameObject ground;

	public GameObject gridVisualizer;

	public GameObject mainCamera;
	public CameraControl cameraControl;
	/// <summary>
	/// Read by every GridAsset constructor to tilt placed assets, so changing it affects only
	/// assets built afterward.
	/// </summary>
	public static float cameraAngle=40f;
	public Vector2 gridCount = new Vector2 (30, 30);
	/// <summary>
	/// World margin added on each side of the ground before dividing it into cells.
	/// </summary>
	public Vector2 gridCoverExtra = new Vector2 (120f, 120f);
	private float gridW = 1, gridH = 1; 
	private float midX=1, midZ=1;
	public float gridYVal=0.6f;

	public bool isDebugging = true;

	// Use this for initialization
	void Start () {

		cameraControl = mainCamera.GetComponent<CameraControl> ();

		// Example: ground x scale 200 and extra 120 give (200 + 240) / 30 ≈ 14.67 world units per
		// cell.
		gridW = (ground.transform.localScale.x + gridCoverExtra.x * 2) / gridCount.x;
		gridH = (ground.transform.localScale.z + gridCoverExtra.y * 2) / gridCount.y;

		midX = gridCount.x / 2f;
		midZ = gridCount.y / 2f;

		if (isDebugging) {	
			for(int i=0;i<gridCount.x;i++)
			{
				for(int j=0;j<gridCount.y;j++)
				{
					Vector3 position = GridPosition(i, j);
					GameObject g = (GameObject)Instantiate(gridVisualizer);
					g.name = g.name+"_"+i+"_"+j;
					g.transform.parent = this.transform;
					
					g.transform.localPosition = new Vector3(position.x, gridYVal, position.z);
					g.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
					g.transform.localScale = new Vector3(gridW, g.transform.localScale.y, gridH);
				}
			}
		}

		LoadLevel (true);
	}

	/// <summary>
	/// Start passes true; a call with false skips the tree ring and fixed decor but still adds
	/// level and difficulty items.
	/// </summary>
	public void LoadLevel(bool isInit=false)
	{
		PlanPlacement (isInit);
		PlaceAssets ();
		isPanAndZoom = true;
	}

	/// <summary>
	/// False until LoadLevel first finishes; CameraControl reads it to choose between touch
	/// pan/zoom and auto zoom.
	/// </summary>
	public bool isPanAndZoom {
		get;
		set;
	}

	private void PlanPlacement(bool isInit)
	{
		if(isInit)
		{  
			// Ring radii and horizontal half-extent, in cells: the inner radius is half the
			// ground's smaller side, and the outer radius is two cells further out.
			float mainR = Mathf.Min(ground.transform.localScale.x, ground.transform.localScale.z) /2f/ gridW;
			float outR = mainR + 2;
			float vP = ground.transform.localScale.x /2 /gridW;

			// Only cells i 6..50 and j 11..47 are tested; each one in the ring gets one of two
			// tree prefabs at random, with sorting order 1 for j below 29.
			for(int i=6;i<51;i++)
				for(int j=11;j<48;j++)
				{
					if(isBetweenTwoElongCircles(i, j, mainR, outR, vP))	
					{
						addAsset (new GridAsset ("t_"+i+"_"+j, UnityEngine.Random.value<0.5f?"AshokTree1":"AshokTree2", i, j, j<29?1:0, 1, 1, GridAsset.AssetDirection.XZ));
					}
				}
			// Fixed decor; the fifth GridAsset argument is a sorting order, and the next two scale
			// overall size and height.
			addAsset (new GridAsset ("1", "Banner1", 27, 34, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
			addAsset (new GridAsset ("2", "Plant1", 41, 37, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("3", "Plant1", 41, 35, 0, 1.2f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("4", "Plant1", 44, 32, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("5", "Plant1", 43, 27, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("6", "Plant1", 40, 23, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("7", "Plant1", 43, 22, 0, 0.8f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("8", "Plant1", 41, 20, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("9", "Plant1", 37, 18, 0, 1.2f, 1f, GridAsset.AssetDirection.XZ));	
			addAsset (new GridAsset ("10", "Plant1", 38, 36, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("11", "Plant1", 19, 38, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("12", "PalmTree1", 35, 17, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("13", "PalmTree1", 15, 24, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("14", "PalmTree1", 24, 41, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("15", "PalmTree1", 35, 42, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("16", "PalmTree1", 42, 37, 1, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("17", "PalmTree1", 45, 27, 1, 1f, 1f, GridAsset.AssetDirection.XZ));		
			addAsset (new GridAsset ("18", "NeemTree1", 20, 19, 1, 1f, 1f, GridAsset.AssetDirection.XZ));			
			addAsset (new GridAsset ("19", "NeemTree1", 18, 25, 2, 1f, 1f, GridAsset.AssetDirection.XZ));	
			addAsset (new GridAsset ("20", "NeemTree1", 17, 37, 1, 1f, 1f, GridAsset.AssetDirection.XZ));	
			addAsset (new GridAsset ("21", "NeemTree1", 13, 29, 0, 1f, 1f, GridAsset.AssetDirection.XZ));	
			addAsset (new GridAsset ("22", "BananaTree1", 18, 23.5f, 2, .5f, 1f, GridAsset.AssetDirection.XZ));
			addAsset (new GridAsset ("24", "Plant1", 43, 34, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));
		}

		// Level 0 or below deactivates the objects named PegionAnim and PegionArea when they are
		// found; higher levels add every tier up to their own, so level 3 gets tiers 1 to 3.
		int level = Settings.getLevel();
		if(level<=0)
		{
			GameObject peg1 = GameObject.Find ("PegionAnim");
			GameObject peg2 = GameObject.Find ("PegionArea");
			if(peg1 != null)
			{
				peg1.SetActive(false);
			}
			if(peg2 != null)
			{
				peg2.SetActive(false);
			}
		}
		else{
		if(level >= 1)
		{
		addAsset (new GridAsset ("25", "Hut1", 33, 40.5f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("26", "Grass2", 32, 40, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("27", "Hut2", 44, 29, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("28", "Pond", 38, 20, 0, 1.4f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("29", "Pond", 41, 22, 0, 0.7f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("30", "Rooster", 34, 42, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		}
		if(level >= 2)
		{
		addAsset (new GridAsset ("31", "AnimalShettle1", 32, 36, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("32", "AnimalShettle1", 35, 36, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("33", "BullockCart1", 39, 38, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("34", "Well", 43, 24, 0, 0.7f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("35", "Buffalo", 32.75f, 37, 0, .8f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("36", "Goat", 35.6f, 38, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("37", "Sheep", 36, 37, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		}
		if(level >= 3)
		{
		addAsset (new GridAsset ("38", "House3", 19, 24, 1, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("39", "Rooster", 21, 26.5f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("40", "Grass2", 18, 23, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("41", "Grass2", 18, 19, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));
			// The only asset here given a sorting layer, passed as the last argument.
			addAsset (new GridAsset ("42", "AnimalShettle1", 18.75f, 21.4f, 1, .7f, 1f, GridAsset.AssetDirection.XZ, 4));
		}
		if(level >= 4)
		{
		addAsset (new GridAsset ("43", "House2", 18, 34, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("44", "House1", 31, 18, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("45", "Grass2", 18, 37, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("46", "Grass2", 16, 36, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));	
		}
		if(level >= 5)
		{
		addAsset (new GridAsset ("47", "Lorry1", 36, 40, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("48", "Factory1", 28, 37.5f, 0, 1.1f, 1f, GridAsset.AssetDirection.XZ));
		}
		if(level >= 6)
		{
		addAsset (new GridAsset ("49", "Car1", 16.5f, 32, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("50", "TextileFactory1",23, 19, 0, 0.7f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("51", "Grass2",27, 19, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("52", "Grass2",27, 16, 0, 1.5f, 1f, GridAsset.AssetDirection.XZ));	
		}
		if(level >= 7)
		{
		addAsset (new GridAsset ("53", "Car2",19, 32, 0, 1f, 1f, GridAsset.AssetDirection.XZ));		
		addAsset (new GridAsset ("54", "Car3",15.5f, 34, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		}
		if(level >= 8)
		{
		addAsset (new GridAsset ("55", "MultiBuilding1",22, 36, 0, 1.3f, 1f, GridAsset.AssetDirection.XZ));
		}
		}

		// Difficulty 0, 1 and 2 add 2, 4 and 6 African assets; any other value adds none. Ids 56
		// to 61 are shared between the sets, so an id already listed keeps its first position.
		int difficulty = Settings.getDifficulty();
		if(difficulty==0)
		{
		addAsset (new GridAsset ("56", "African", 40f, 30f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("57", "African", 33f, 30f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		}
		else if(difficulty==1)
		{
		addAsset (new GridAsset ("56", "African", 38f, 34f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("57", "African", 40f, 30f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("58", "African", 38f, 26f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("59", "African", 32f, 30f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		}
		else if(difficulty==2)
		{
		addAsset (new GridAsset ("56", "African", 38f, 34f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("57", "African", 40f, 30f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("58", "African", 38f, 26f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("59", "African", 31f, 32f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("60", "African", 31f, 28f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		addAsset (new GridAsset ("61", "African", 26f, 30f, 0, 1f, 1f, GridAsset.AssetDirection.XZ));
		}
	}
	
	/// <summary>
	/// Linear scan on assetId; a duplicate is dropped and the first entry wins.
	/// </summary>
	private void addAsset(GridAsset asset)
	{
		bool isAlreadyPresent = false;
		for(int i=0;i<groundAssets.Count;i++)
		{
			if(groundAssets[i].assetId == asset.assetId)
			{
				isAlreadyPresent = true;
				break;
			}
		}
		
		if(!isAlreadyPresent) groundAssets.Add(asset);
	}

	/// <summary>
	/// Tests whether cell (x, z) lies in a ring around the grid centre, offset by one cell in each
	/// axis. When xElongation exceeds innerRadius, the ring is stretched horizontally into two half
	/// circles joined by straight bands.
	/// </summary>
	private bool isBetweenTwoElongCircles(int x, int z, float innerRadius, float outerRadius, float xElongation)
	{
		bool returnVal = false;
		float ringDistance = 0;
		

		if(xElongation > innerRadius)
		{
			// Example: innerRadius 5.56 and xElongation 8.33 give diff 1.39; with midX 15, x 10
			// measures to a circle centred at x 12.61.
			float diff = (xElongation - innerRadius)/2;
			bool isInMiddleBand = false;
			float Zdiff = Mathf.Abs(midZ-1-z);
			if(midX - x > diff)
			ringDistance = Mathf.Sqrt(
			Mathf.Pow(midX - diff - 1 - x, 2) +
			Mathf.Pow(midZ - z - 1, 2)
			);
			else if(x-midX > diff)
			{
				ringDistance = Mathf.Sqrt(
					Mathf.Pow(midX + diff - 1 - x, 2) +
					Mathf.Pow(midZ - z - 1, 2)
					);	
			}
			else if(Zdiff < outerRadius && Zdiff>=innerRadius)
			{
				isInMiddleBand = true;
			}

			returnVal = (ringDistance >= innerRadius && ringDistance <= outerRadius) || isInMiddleBand;

		}else{
		ringDistance = Mathf.Sqrt(
			Mathf.Pow(midX - x - 1, 2) +
			Mathf.Pow(midZ - z - 1, 2)
		);
		returnVal = (ringDistance >= innerRadius && ringDistance <= outerRadius);
		}

		return returnVal;
	}

	/// <summary>
	/// Planned placements in insertion order, kept across LoadLevel calls.
	/// </summary>
	private List<GridAsset> groundAssets = new List<GridAsset>();
	
	private Vector3 GridPosition(float x, float z)
	{
		// Cell centre in the parent's local space; fractional indices such as 23.5 place assets
		// between centres. Example: midX 15 and gridW 14.67 put x 15 at 7.33 and x 0 at -212.7.
		float posX = (x - midX + 0.5f) * gridW;
		float posZ = (z - midZ + 0.5f) * gridH;
		
		return new Vector3(posX, 0, posZ);
	}

	private void PlaceAssets()
	{
		foreach(GridAsset asset in groundAssets)
		{
			// An asset whose steps throw is skipped, and the loop continues with the next one.
			try{
				
				// An object already carrying this id anywhere in the scene is left untouched, so
				// re-running placement creates only new assets.
				GameObject current = GameObject.Find(asset.assetId);
				if(current == null)
				{
					GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/"+asset.assetName));
					
					g.name = asset.assetId;
					g.transform.parent = this.transform;
					
					g.transform.localScale = g.transform.localScale * asset.size;
					
					Vector3 position = GridPosition(asset.posX, asset.posZ);
					
					g.transform.localScale = new Vector3(g.transform.localScale.x, g.transform.localScale.y*asset.height, g.transform.localScale.z);
					// Y is lifted by the final y scale: a y scale of 5 gives 5 / 2.5 + 0.5 = 2.5.
					float additionalY = (Mathf.Abs(g.transform.localScale.y) / 2.5f)+0.5f;
					g.transform.localPosition = new Vector3(position.x, additionalY, position.z);
					g.transform.localRotation = asset.angle;

					// Sorting order 0 leaves the prefab's SpriteRenderer settings as they are;
					// otherwise the first SpriteRenderer in the hierarchy gets the order and, if
					// nonzero, the layer ID.
					if(asset.renderQueue != 0)
					{
						try{
							g.GetComponentInChildren<SpriteRenderer>().sortingOrder = asset.renderQueue;
							if(asset.sortingLayer != 0)
							{
								g.GetComponentInChildren<SpriteRenderer>().sortingLayerID = asset.sortingLayer;
							}
						}catch{}
					}
				}
			}
			catch{}
		}
	}
}

/// <summary>
/// One planned placement: grid position, prefab name, scale factors, sorting values and a rotation
/// fixed at construction.
/// </summary>
public class GridAsset
{
	/// <summary>
	/// X, Z and XZ values serve as yaw degrees; Y and XY are matched by name in the constructor,
	/// not used as angles.
	/// </summary>
	public enum AssetDirection {
		X=90, Z=0, XZ=45, Y=1, XY=2
	};
	
	public string assetId = string.Empty, assetName = string.Empty;
	public float posX, posZ;
	public float size = 1f;
	public AssetDirection direction = AssetDirection.XZ;
	public float height = 1f;

	public Quaternion angle;

	public int renderQueue;
	public int sortingLayer;

	public GridAsset(string assetId, string assetName, float posX, float posZ, int renderQueue=0, float size=1f, float height=1f, AssetDirection direction=AssetDirection.XZ, int sortingLayer = 0)
	{	
		
		// The stored id is prefixed with the prefab name, so the same short id under different
		// prefabs gives different ids.
		this.assetId = assetName + "_" + assetId;
		this.assetName = assetName;
		this.posX = posX;
		this.posZ = posZ;
		this.renderQueue = renderQueue;
		this.size = size;
		this.height = height;
		this.direction = direction;

		// Y means no rotation; XY uses yaw 45 and the others use their enum value (X 90, Z 0, XZ
		// 45), each tilted by cameraAngle.
		if(direction ==  AssetDirection.Y)
		{
			angle = Quaternion.Euler(0, 0f, 0f);
		}
		else if(direction == AssetDirection.XY)
		{
			angle = Quaternion.Euler(GameOrganizer.cameraAngle, 45f, 0f);
		}
		else
		{
			angle = Quaternion.Euler(GameOrganizer.cameraAngle, (int)direction, 0f);
		}

		this.sortingLayer = sortingLayer;
	}	
	
}
