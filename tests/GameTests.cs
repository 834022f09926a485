/*
 * Drives the game through the example host: each test presses buttons by method name, runs frames
 * or seconds, and then checks scene objects, their texts, saved PlayerPrefs values and printed
 * lines. Every test starts from a fresh host at the main menu, and the helpers walk it to the
 * betting or race scene. A requested scene is built only at the end of the next frame, so each
 * press that changes scene is followed by at least one Frame before the new scene is inspected.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// PlayerPrefs and the host's hooks are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Collects everything the host prints; the race test searches it for countdown lines.
    /// </summary>
    private readonly StringWriter output = new StringWriter();
    private readonly Host host;

    // Each test starts at the main menu's first frame.
    public GameTests()
    {
        host = new Host(output);
        host.Frame();
    }

    private void ToBetting()
    {
        host.Press("FirstChangeScene");
        host.Frame();
        // The first frame still runs the menu and builds the betting scene at its end; the second
        // runs the betting scripts' Start.
        host.Frame();
    }

    // Bets on a horse and opens the race scene, before its first frame.
    private void ToRace(int horse, int bet)
    {
        ToBetting();
        host.Press("BetChange " + bet);
        host.Press("HorseChoice " + horse);
        host.Press("Confirm");
        host.Press("FirstChangeScene");
        // This frame still belongs to the betting scene; the race is built at its end.
        host.Frame();
    }

    private GameObject Find(string name)
    {
        // Returns null when no object has the name and throws on a duplicate name.
        return host.Scene.SingleOrDefault(obj => obj.name == name);
    }

    private string Text(string name)
    {
        return Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void MenuResetsTheBalanceAndQuitReachesTheHost()
    {
        ToBetting();
        PlayerPrefs.SetInt("Coins", 50);
        host.Press("SecondChangeScene");
        host.Frame();
        host.Frame();
        // Two frames: one builds the menu, and the next runs its scripts for the first time.
        Assert.Equal(300, PlayerPrefs.GetInt("Coins"));

        host.Press("Quit");
        // No frame is needed, since the Application.Quit hook sets the flag at once.
        Assert.True(host.Quit);
    }

    [Fact]
    public void ButtonsOpenTheScenesOfTheTransitionIndices()
    {
        // Menu to betting, to menu, to betting, to race, to betting, to race, to menu.
        foreach (var (first, scene) in new[] { (1, "Betting"), (0, "Main menu"), (1, "Betting"), (1, "Race"), (1, "Betting"), (1, "Race"), (0, "Main menu") })
        {
            host.Press(first == 1 ? "FirstChangeScene" : "SecondChangeScene");
            host.Frame();
            Assert.NotNull(Find(scene));
        }
    }

    [Fact]
    public void BettingShowsTheBalanceAndRevealsTheCardsOneAtATime()
    {
        ToBetting();
        Assert.Equal("300", Text("Coins"));

        // The cards appear at 0.5 s, then every 0.3 s.
        var cards = Enumerable.Range(1, 4).Select(card => Find("Card " + card)).ToList();
        // Counting the betting frame run in ToBetting, the checks fall at about 0.47, 0.77, 1.07,
        // 1.37 and 1.67 s, each between one reveal and the next.
        foreach (var (seconds, shown) in new[] { (0.45f, 0), (0.3f, 1), (0.3f, 2), (0.3f, 3), (0.3f, 4) })
        {
            host.Run(seconds);
            Assert.Equal(Enumerable.Range(0, 4).Select(card => card < shown), cards.Select(card => card.activeSelf));
        }
    }

    [Fact]
    public void StakeStaysBetweenZeroAndTheBalanceAndConfirmSavesItWithTheHorse()
    {
        ToBetting();
        // The stake is capped at the balance of 300 and floored at 0: 250 plus 100 stays at 300,
        // and minus 400 gives 0.
        foreach (var (change, bet) in new[] { (250, "250"), (100, "300"), (-400, "0"), (50, "50") })
        {
            host.Press("BetChange " + change);
            Assert.Equal(bet, Text("Bet"));
        }

        host.Press("HorseChoice 2");
        host.Press("Confirm");
        Assert.Equal(2, PlayerPrefs.GetInt("Horse"));
        Assert.Equal(50, PlayerPrefs.GetInt("Bet"));

        host.Press("FirstChangeScene");
        host.Frame();
        ToBetting();
        // Leaving through the race and reopening betting leaves the saved stake at 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Bet"));
    }

    [Fact]
    public void RaceCountsDownRunsTheHorsesAndNamesTheWinner()
    {
        ToRace(1, 100);
        var horses = host.Scene.Where(obj => obj.name.StartsWith("Horse")).ToList();
        host.Run(5);

        // Each horse runs 450 units a second times its factor, and its animation at half the factor.
        foreach (var horse in horses)
        {
            var animator = horse.GetComponent<Animator>();
            var x = horse.transform.position.x;
            host.Frame();
            Assert.True(animator.GetBool("Movement"));
            Assert.InRange(animator.speed, 0.25f, 0.5f);
            // A speed of 0.4 means a factor of 0.8, so the horse covers 360 units a second, or 6 a
            // frame.
            Assert.Equal(animator.speed * 2 * 450 / 60, horse.transform.position.x - x, 0.01);
        }

        host.Run(15);
        var countdown = output.ToString().Split(Environment.NewLine).Where(line => line.StartsWith("Countdown"));
        Assert.Equal(new[] { "Countdown: 3", "Countdown: 2", "Countdown: 1", "Countdown: Go!", "Countdown: hidden" }, countdown);
        // Destroyed horses are gone from the scene through the Destroy hook.
        Assert.DoesNotContain(host.Scene, obj => horses.Contains(obj));
        Assert.Matches("^Horse [1-4] has won the race! ", Text("Finish"));
    }

    [Theory]
    [InlineData(new[] { 1 }, "Horse 2 has won the race! Your choice was correct.", 400)]
    [InlineData(new[] { 2, 3 }, "Horse 3 has won the race! Your choice was wrong.", 200)]
    public void ResultIsScoredOnceForTheFirstHorseOnTheLine(int[] onLine, string message, int coins)
    {
        ToRace(1, 100);
        // Lanes count from 0, so lane 1 is Horse 2, the horse that HorseChoice 1 names in the
        // first case.
        foreach (var horse in onLine.Select(lane => Find("Horse " + (lane + 1))))
        {
            // An x of 2000 puts the horse on the line's box while keeping it in its own lane.
            horse.transform.position = new Vector3(2000, horse.transform.position.y, 0);
        }

        host.Run(1);
        Assert.StartsWith(message, Text("Finish"));
        // Starting from 300 coins, a correct bet of 100 gives 400 and a wrong one gives 200. Two
        // horses arriving together still change the balance only once.
        Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
    }
}
