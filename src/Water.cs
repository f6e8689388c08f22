/*
 * A water tile that builds its shoreline from neighbouring nodes, scrolls a surface texture, and
 * may hurt the player. Awake finds the base sprite, surface renderer, edges and both corner sets
 * under fixed child names; Start then activates edges and corners from the neighbours and applies
 * skin sprites and damage settings. HasAction and DoAction hook damage into the node action flow,
 * which DoDamage ends with ReportActionComplete.
 */
using UnityEngine;
using System.Collections;

public class Water : Node
{
	private SpriteRenderer _base;
	private Renderer _surfaceRenderer;
	private Material _surfaceMaterial;
	private SpriteRenderer[] _edges;
	private SpriteRenderer[] _corners;
	private SpriteRenderer[] _convexCorners;
	
	private int _sortingOrder;
	
	private bool _canDamage;
	private int _playerDamage;
	
	#region Properties
	
	public override int SortingOrder
	{
		get { return _sortingOrder; }
		set { _sortingOrder = value; }
	}
	
	#endregion
	
	#region MonoBehavior Methods
	
	protected override void Awake()
	{
		base.Awake();
		
		_base = GetComponent<SpriteRenderer>();
		_surfaceRenderer = transform.Find("Surface").GetComponent<Renderer>();
		_surfaceRenderer.sortingLayerName = _base.sortingLayerName;
		// Draws the surface just above the base sprite on the same sorting layer.
		_surfaceRenderer.sortingOrder = _base.sortingOrder + 1;
		_surfaceMaterial = _surfaceRenderer.material;
		
		Transform edgesXform = transform.Find("Edges");
		
		// Fixed at four slots, one per side; it holds one more child only if Edges has more than
		// four children.
		_edges = new SpriteRenderer[4];
		
		for (int i = 0; i < edgesXform.childCount; i++)
		{
			_edges[i] = edgesXform.GetChild(i).GetComponent<SpriteRenderer>();
		}
		
		_corners = transform.Find("Corners").GetComponentsInChildren<SpriteRenderer>();
		_convexCorners = transform.Find("Convex Corners").GetComponentsInChildren<SpriteRenderer>(true);
	}
	
	protected override void Start()
	{
		base.Start();

		// Look at neighbours to determine where edge sprites should go  
		
		Coords wac = WorldAreaCoords;
		Coords[] sideCoords = Coords.SideCoords;
		
		for (int i = 0; i < sideCoords.Length; i++)
		{
			Coords coords = wac + sideCoords[i];
			
			if(HostWorldArea.InRange(coords))
			{					
				Node node = HostWorldArea.GetNodeAt(coords);
				// An edge shows where the side neighbour is empty or not water; out-of-range sides
				// keep their prefab state.
				_edges[i].gameObject.SetActive(node == null || !(node is Water));
			}
		}
		
		// Corners
		
		for (int i = 0; i < sideCoords.Length; i++)
		{
			bool edgeNeg = _edges[i].gameObject.activeSelf;
			// Pairs each side with the next one, wrapping: side 3 pairs with side 0.
			int nextSide = (i + 1) % _edges.Length;
			bool edgePos = _edges[nextSide].gameObject.activeSelf; // i + 1
			
			// An inner corner appears only where both adjoining edges are shown.
			_corners[i].gameObject.SetActive(edgeNeg && edgePos);
			
			// Convex corners
			_convexCorners[i].gameObject.SetActive(false);
			
			// With both edges hidden the two side neighbours are water, so only the diagonal
			// decides whether a convex corner is needed.
			if (!edgeNeg && !edgePos)
			{
				// Look at the ordinal neighbour
				Coords wacNeighbour = wac + sideCoords[i] + sideCoords[nextSide];
				
				if (HostWorldArea.InRange(wacNeighbour))
				{
					Node neighbour = HostWorldArea.GetNodeAt(wacNeighbour);
					// A null neighbour also counts as not water, so an empty diagonal shows the
					// convex corner.
					_convexCorners[i].gameObject.SetActive(!(neighbour is Water));
				}
			}
		}

		// Damage?
		
		_canDamage = false;
		_playerDamage = 0;
		
		if (type != NodeType.Oasis)
		{
			_base.sprite = HostWorldArea.Skin.WaterBase;
			_surfaceMaterial.mainTexture = HostWorldArea.Skin.WaterSurface;

			// Volcano water costs 5 lifespan and swamp water 2; other areas leave damage off.
			if (HostWorldArea is VolcanoWorldArea)
			{
				_canDamage = true;
				_playerDamage = -5;
			}
			else if (HostWorldArea is SwampWorldArea)
			{
				_canDamage = true;
				_playerDamage = -2;
			}
		}
		else
		{
			// Oasis keeps its prefab sprite and hides the scrolling surface.
			_surfaceRenderer.enabled = false;
		}
			
		
		// Sprites
		
		Sprite[] corners = HostWorldArea.Skin.WaterCorners;
		Sprite[] convexCorners = HostWorldArea.Skin.WaterCornersConvex;
		
		// Assumes the skin supplies at least four sprites in each corner array.
		for (int i = 0; i < 4; i++)
		{
			_corners[i].sprite = corners[i];
			_convexCorners[i].sprite = convexCorners[i];
		}
	}
	
	#endregion
	
	#region Node Implementation
	
	public override bool HasAction()
	{
		// Damage only triggers an action when it is enabled and the player's abilities do not
		// block environmental damage.
		if (_canDamage && !GameManager.Instance.Player.Abilities.BlocksEnvironmentalDamage)
		{
			return true;
		}
		
		return false;
	}
	
	public override void DoAction()
	{
		StartCoroutine(DoDamage());
	}
	
	private IEnumerator DoDamage ()
	{
		GameManager.Instance.Player.PlayRecoil();
		SoundEffectsController.Play(SoundType.Dmg1, 1f, 1f);
		
		// _playerDamage is negative, so the loot lowers lifespan.
		Loot lootNegative = LootFactory.Create(StatBonusType.Lifespan, _playerDamage);
		
		if (lootNegative != null)
		{
			yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(lootNegative, null);
		}
		
		// Short pause after the callout before the node reports completion.
		yield return new WaitForSeconds(0.2f);

		ReportActionComplete();
	}
	
	public override bool CharacterCanMoveTo (Character character)
	{
		// Water is impassable unless the character can walk on water.
		return character.Abilities.WalkOnWater;
	}
	
	#endregion
	
	private void Update()
	{
		if (type != NodeType.Oasis)
		{
			// Update water texture offset
			Vector2 textureOffset = _surfaceMaterial.mainTextureOffset;
			// Scrolls one texture unit every 20 seconds in x and every 30 seconds in y.
			textureOffset.x -= Time.deltaTime / 20;
			textureOffset.y += Time.deltaTime / 30;
			
			_surfaceMaterial.mainTextureOffset = textureOffset;
		}
	}
}
