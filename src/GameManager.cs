using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    //Assignments of TMP Objects.
    public TextMeshProUGUI countdownText;
    public TextMeshProUGUI FinishText;
    
    //Assignments of game objects.
    public GameObject[] Horses;
    public GameObject FinishLine;
    public GameObject FinishMessage;
    
    //Assignments of Animator and Collider components.
    private Animator[] Anims;
    private Collider2D FinishCollider;
    private Collider2D[] HorseCollider;
    
    //Boolean variable that determines whether the race has started.
    private bool IsRace = false;
    
    //Boolean variable that determines whether the race has ended.
    private bool HasFinished = false;

    //Various variables.
    private int speedID = -1;
    private float[,] HorseSpeed;
    private int HorseNum;
    private int ChosenHorse;
    private int HorseChanger;
    private int Coins;
    private int Bet;
    private string BetSentence;
    
    // Start is called before the first frame update
    void Start()
    {
        HorseNum = Horses.Length;
        
        //A random horse is chosen to determine the speed changing intervals of the race.
        HorseChanger = Random.Range(0,HorseNum);

        Anims = new Animator[HorseNum];
        HorseCollider = new Collider2D[HorseNum];
        // Each horse gets eight speed factors, one per interval. The column index is speedID,
        // which runs from 0 to 7.
        HorseSpeed = new float[HorseNum, 8];
        
        ChosenHorse = PlayerPrefs.GetInt("Horse");
        Coins = PlayerPrefs.GetInt("Coins");
        Bet = PlayerPrefs.GetInt("Bet");
        
        //Assigning the collider of the finish line.
        FinishCollider = FinishLine.GetComponent<Collider2D>();
        
        //Assigning the animators and colliders of the horses, as well as assigning a random speed to each horse during each changing interval.
        for (int HorseID = 0; HorseID < HorseNum; HorseID++)
        {
            Anims[HorseID] = Horses[HorseID].GetComponent<Animator>();
            HorseCollider[HorseID] = Horses[HorseID].GetComponent<Collider2D>();
            
            for (int SpeedID = 0; SpeedID < 8; SpeedID++)
            {
                // With float arguments, Random.Range returns a value between 0.5 and 1.
                HorseSpeed[HorseID, SpeedID] = Random.Range(0.5f, 1);
            }
        }
        
        StartCoroutine(StartCountdown());
    }

    // Update is called once per frame
    void Update()
    {
        //While IsRace is true, the race function will execute every frame.
        if (IsRace == true)
        {
            Race();
        }
        
        // Finish runs every frame until a horse touches the line. Once HasFinished is set, the
        // coins are not scored again.
        if (HasFinished == false)
        {
            Finish();
        }
    }
    
    //One second after the function executes, the countdown will begin.
    System.Collections.IEnumerator StartCountdown()
    {
        yield return new WaitForSeconds(1);
        
        countdownText.gameObject.SetActive(true);
        
        for (int i = 3; i > 0; i--)
        {
            countdownText.text = string.Format("{0}", i);
            yield return new WaitForSeconds(1);
        }
        
        countdownText.text = "Go!";
        IsRace = true;
        
        yield return new WaitForSeconds(1);
        
        countdownText.gameObject.SetActive(false);
    }
    
    void Race()
    {
        //Determining the intervals in which the horses will change their speeds.
        if (Horses[HorseChanger].transform.position.x > speedID * 150 && speedID < 7)
        {
            speedID += 1;
            
            //Assigning the speed of the horses' animations according to the selected randomized speeds.
            for (int HorseID = 0; HorseID < HorseNum; HorseID++)
            {
                // The animation plays at half the horse's movement factor, so a factor between 0.5
                // and 1 gives an animation speed between 0.25 and 0.5.
                Anims[HorseID].speed = HorseSpeed[HorseID, speedID] / 2;
            }
        }

        //Changing the speed of each horse and the animations according to the selected randomized speeds.
        for (int HorseID = 0; HorseID < HorseNum; HorseID++)
        {
            Anims[HorseID].SetBool("Movement", true);
            // The movement is scaled by Time.deltaTime so that distance per second does not depend
            // on frame rate. With a factor of 0.8, a horse moves 360 units per second.
            Horses[HorseID].transform.position += new Vector3(450, 0, 0) * HorseSpeed[HorseID,speedID] * Time.deltaTime;
        }
        
        //Once all horses reached the finish line, IsRace becomes false and the horses disappear.
        if (Horses[0].transform.position.x >= 2200 && Horses[1].transform.position.x >= 2200 && Horses[2].transform.position.x >= 2200 && Horses[3].transform.position.x >= 2200)
        {
            IsRace = false;
            
            for (int HorseID = 0; HorseID < HorseNum; HorseID++)
            {
                Destroy(Horses[HorseID]);
            }
        }
    }

    //Determining the results of the race.
    void Finish()
    {
        for (int HorseID = 0; HorseID < HorseNum; HorseID++)
        {
            // The first horse found touching the line wins; the bet is applied once and the loop
            // looks no further, even if another horse touches the line in the same frame.
            if (HorseCollider[HorseID].IsTouching(FinishCollider))
            {
                if (HorseID == ChosenHorse)
                {
                    BetSentence = "Your choice was correct. Congratulations!";
                    Coins += Bet;
                }
                
                else
                {
                    BetSentence = "Your choice was wrong. Good luck next time!";
                    Coins -= Bet;
                }
                
                // The new balance is saved straight away so that the next scene reads the updated
                // value.
                PlayerPrefs.SetInt("Coins", Coins);
                FinishMessage.SetActive(true);
                FinishText.text = Horses[HorseID].name + " has won the race! " + BetSentence;
                HasFinished = true;
                break;
            }
        }
    }
}
