/*
 * Keeps a single GameControl across scene loads: the first instance registers itself and persists,
 * and any later one destroys its own object.
 */
using UnityEngine;

public class GameControl : MonoBehaviour
{
	public bool Tutorial;
    public int SaveSlotIndex;
    public bool MenuGameOver;

    [SerializeField]
	private bool _simulateMobile;

	public static bool IsMobile
	{
		get
		{
			// Instance is read only in the Editor, where the _simulateMobile flag can make the
			// game act as mobile.
			return (Application.isEditor && Instance._simulateMobile) || Application.isMobilePlatform;
		}
	}

	private void Awake()
	{
		
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (Instance != this)
		{
			Destroy(gameObject);
		}
	}


    public static GameControl Instance { get; set; }    
	
}
