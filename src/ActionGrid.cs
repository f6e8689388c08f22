/*
 * Shows a five-cell movement grid plus an active cursor around the player character, hiding each
 * cell the player cannot move into, and fades the whole grid in or out. Awake caches the sprites
 * and the parent controller; Refresh toggles the cells, and Fade starts a DoFade coroutine that
 * tints every sprite together. A new Fade stops the running one, and the fade-out deactivates the
 * object when it finishes.
 */
using UnityEngine;
using System.Collections;

public class ActionGrid : MonoBehaviour
{
	private CharacterControllerHuman _playerController;

	private SpriteRenderer _center;
	private SpriteRenderer _west;
	private SpriteRenderer _north;
	private SpriteRenderer _east;
	private SpriteRenderer _south;
	private SpriteRenderer _activeCursor;

	private Coroutine _fadeCoroutine;
	
	#region MonoBehaviour Methods
	
	private void Awake ()
	{
		// Assignment depends on the order of child SpriteRenderers: center, west, north, east,
		// south, then cursor; it needs at least six.
		SpriteRenderer[] grids = transform.GetComponentsInChildren<SpriteRenderer>();
		
		_center = grids[0];
		_west = grids[1];
		_north = grids[2];
		_east = grids[3];
		_south = grids[4];
		_activeCursor = grids[5];
		
		_playerController = GetComponentInParent<CharacterControllerHuman>();
	}
	
	#endregion
	
	public void Refresh ()
	{
		_center.gameObject.SetActive(_playerController.CanMoveInDirection(Direction.None));
		_west.gameObject.SetActive(_playerController.CanMoveInDirection(Direction.West));
		_north.gameObject.SetActive(_playerController.CanMoveInDirection(Direction.North));
		_east.gameObject.SetActive(_playerController.CanMoveInDirection(Direction.East));
		_south.gameObject.SetActive(_playerController.CanMoveInDirection(Direction.South));
	}

	public void Fade (bool fadeIn)
	{
		if(_fadeCoroutine != null)
		{
			StopCoroutine(_fadeCoroutine);
		}
			
		// Coroutines cannot start on an inactive object, so it is activated first; the hierarchy
		// check still covers an inactive parent.
		gameObject.SetActive(true);
		
		if(gameObject.activeInHierarchy)
		{
			_fadeCoroutine = StartCoroutine(DoFade(fadeIn));
		}
	}

	private IEnumerator DoFade (bool fadeIn)
	{
		// Starting from the current color lets an interrupted fade continue from where it stopped.
		Color startColor = _center.color;
		Color targetColor = new Color(1f, 1f, 1f, 0f);
		
		if (fadeIn)
		{
			startColor = _center.color;
			targetColor = Color.white;
		}
		
		Color c = startColor;
		float startTime = Time.time;
		
		while (c != targetColor)
		{
			yield return null;
			// Reaches 1 after 0.15 seconds; Lerp clamps t, so c ends exactly on targetColor and
			// the loop exits.
			float t = (Time.time - startTime) / 0.15f;
			
			c = Color.Lerp(startColor, targetColor, t);
			
			_center.color = c;
			_west.color = c;
			_north.color = c;
			_east.color = c;
			_south.color = c;
			_activeCursor.color = c;
		}
		
		if (!fadeIn)
		{
			gameObject.SetActive(false);
		}
	}
}
