/*
 * Loads the saved coin total on start, shows it, and clears any saved bet before revealing the
 * cards one at a time. Button handlers then keep the bet between zero and the coin total, and
 * write the chosen horse and the bet to PlayerPrefs, where GameManager reads them.
 */
using UnityEngine;
using TMPro;

public class BettingManager : MonoBehaviour
{
    public GameObject[] Cards;
    public TextMeshProUGUI BetText;
    public TextMeshProUGUI CoinsText;

    private int CardsNum;
    private int Bet;
    private int Coins;
    
    void Start()
    {
        CardsNum = Cards.Length;
        
        Coins = PlayerPrefs.GetInt("Coins");
        CoinsText.text = Coins.ToString();
        PlayerPrefs.SetInt("Bet", 0);
        
        StartCoroutine(CardsAppearance());
    }

    System.Collections.IEnumerator CardsAppearance()
    {
        yield return new WaitForSeconds(0.5f);
        
        for (int i = 0; i < CardsNum; i++)
        {
            Cards[i].SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }
    }
    
    //Assigning the amount of coins the player bets.
    public void BetChange(int Change)
    {
        // With 300 coins, a bet of 250 and a change of 100, the new bet would exceed the coins, so
        // it is capped at 300.
        if (Coins - (Bet + Change) < 0)
        {
            Bet = Coins;
        }
        
        else if (Bet + Change < 0)
        {
            Bet = 0;
        }
        
        else
        {
            Bet += Change;
        }

        BetText.text = Bet.ToString();
    }
    
    //Saving the player's chosen horse for the race scene.
    public void HorseChoice(int Choice)
    {
        PlayerPrefs.SetInt("Horse", Choice);
    }

    //Saving the player's bet for the race scene.
    public void Confirm()
    {
        PlayerPrefs.SetInt("Bet", Bet);
    }
}
