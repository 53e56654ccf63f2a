/*
 * Public parameterless methods that switch five assigned effect GameObjects on or off, one at a
 * time or all together. showCard hands off to the loot display handler.
 */
using UnityEngine;

public class triggerFXinAnimation : MonoBehaviour
{
    [SerializeField] private LuckyBoxLootDisplayHandler displayHandler;

    public GameObject fx01;
    public GameObject fx02;
    public GameObject fx03;
    public GameObject fx04;
    public GameObject fx05;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void showCard()
    {
        // Forwards to ShowCoins on the serialized displayHandler, which must be assigned for this
        // call to work.
        displayHandler.ShowCoins();             
    }

    public void activateFX01()
    {
        // Each single-effect method only activates its object. Nothing here turns one off except
        // switchOffAllFX.
        fx01.SetActive(true);
    }
    public void activateFX02()
    {
        fx02.SetActive(true);
    }
    public void activateFX03()
    {
        fx03.SetActive(true);
    }
    public void activateFX04()
    {
        fx04.SetActive(true);
    }
    public void activateFX05()
    {
        fx05.SetActive(true);
    }

    public void activateAllFX()
    {
        // An unassigned fx field throws when reached, which leaves the effects after it unchanged.
        // The same holds when switching them off.
        fx01.SetActive(true);
        fx02.SetActive(true);
        fx03.SetActive(true);
        fx04.SetActive(true);
        fx05.SetActive(true);
    }

    public void switchOffAllFX()
    {
        fx01.SetActive(false);
        fx02.SetActive(false);
        fx03.SetActive(false);
        fx04.SetActive(false);
        fx05.SetActive(false);
    }
}
