using UnityEngine;

public class UpdateMultiplierGui : MonoBehaviour
{
	public GameObject MultUpPrefab;
    public GameObject MultUpAudio;
	public Color defaultColor = Color.yellow;
    public Color specialColor = Color.red;
	private UILabel lb;
 	/// <summary>
 	/// Starts as true, so the first multiplier above 1 after load or after game over shows without
 	/// the effect and sound.
 	/// </summary>
 	private bool suppressEffect = true;
	private Vector3 defaultPos = new Vector3(-16f, -28f, 0f);

	private void Awake()
	{
		lb = gameObject.GetComponent<UILabel>();
		Messenger.AddListener<int, bool>("DistanceMultiplier", OnMultChange);
		Messenger.AddListener<GameManager.GameStateRecord>("GameStateChange", OnGameStateChange);
	}

	private void Start()
	{
	}
	
	private void OnGameStateChange(GameManager.GameStateRecord argState)
	{
		if(argState.gameState == GameManager.GameStates.GameOver)
		{
			suppressEffect = true;
		}
	}

	private void SetMessage(Vector3 argPos, string argMessage, Vector3 argRotate)
	{
		lb.text = argMessage;
		gameObject.transform.localPosition = argPos;
		gameObject.transform.rotation = Quaternion.Euler(argRotate);
	}

    /// <summary>
    /// The colour is set before the null check; lb is assigned in Awake, before any message. A value
    /// of 1 or less hides the label and turns the effect back on for the next increase.
    /// </summary>
    private void OnMultChange(int argMult, bool argSpecial)
	{
        if(argSpecial)
        {
            lb.color = specialColor;
        }
        else
        {
            lb.color = defaultColor;
        }
		
		if(lb != null)
		{
			if(argMult <= 1)
			{
				lb.alpha = 0f;
				suppressEffect = false;
			}
			else
			{
				lb.alpha = 1f;
				SetMessage(defaultPos, "x" + argMult.ToString(), Vector3.zero);
				
				if(!suppressEffect)
				{
					if(MultUpPrefab != null)
					{
						Instantiate(MultUpPrefab);
					}
		            if(MultUpAudio != null)
		            {
		                Instantiate(MultUpAudio);
		            }
				}
				else
				{
					suppressEffect = false;
				}
			}
		}
	}
	
	private void Update()
	{
		
	}
}
