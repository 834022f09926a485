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
    private readonly StringWriter output = new StringWriter();

    // Opens the main menu and plays its first frame.
    private Host StartGame()
    {
        var host = new Host(output);
        host.Frame();
        return host;
    }

    // Plays from the menu to the betting scene's first frame.
    private Host ToBetting()
    {
        var host = StartGame();
        host.Press("FirstChangeScene");
        host.Frame();
        host.Frame();
        return host;
    }

    // Bets on a horse and opens the race scene, before its first frame.
    private Host ToRace(int horse, int bet)
    {
        var host = ToBetting();
        host.Press("BetChange " + bet);
        host.Press("HorseChoice " + horse);
        host.Press("Confirm");
        host.Press("FirstChangeScene");
        host.Frame();
        return host;
    }

    private static GameObject Find(Host host, string name)
    {
        return host.Scene.SingleOrDefault(obj => obj.name == name);
    }

    private static string Text(Host host, string name)
    {
        return Find(host, name).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void MenuResetsTheBalanceAndQuitReachesTheHost()
    {
        PlayerPrefs.SetInt("Coins", 50);
        var host = StartGame();
        Assert.Equal(300, PlayerPrefs.GetInt("Coins"));

        host.Press("Quit");
        Assert.True(host.Quit);
    }

    [Fact]
    public void ButtonsOpenTheScenesOfTheTransitionIndices()
    {
        var host = StartGame();
        var steps = new[]
        {
            ("FirstChangeScene", "Betting"), ("SecondChangeScene", "Main menu"), ("FirstChangeScene", "Betting"),
            ("FirstChangeScene", "Race"), ("FirstChangeScene", "Betting"), ("FirstChangeScene", "Race"),
            ("SecondChangeScene", "Main menu"),
        };
        foreach (var (button, scene) in steps)
        {
            host.Press(button);
            host.Frame();
            Assert.NotNull(Find(host, scene));
        }
    }

    [Fact]
    public void BettingShowsTheBalanceAndRevealsTheCardsOneAtATime()
    {
        var host = ToBetting();
        Assert.Equal("300", Text(host, "Coins"));

        // The cards appear at 0.5 s, then every 0.3 s: each check falls between two of them.
        var cards = Enumerable.Range(1, 4).Select(card => Find(host, "Card " + card)).ToList();
        foreach (var (seconds, shown) in new[] { (0.45f, 0), (0.3f, 1), (0.3f, 2), (0.3f, 3), (0.3f, 4) })
        {
            host.Run(seconds);
            Assert.Equal(Enumerable.Range(0, 4).Select(card => card < shown), cards.Select(card => card.activeSelf));
        }
    }

    [Fact]
    public void StakeMovesByTheChangeBetweenZeroAndTheBalance()
    {
        var host = ToBetting();
        foreach (var (change, bet) in new[] { (250, "250"), (100, "300"), (-400, "0"), (50, "50") })
        {
            host.Press("BetChange " + change);
            Assert.Equal(bet, Text(host, "Bet"));
        }
    }

    [Fact]
    public void ChoiceAndConfirmSaveTheHorseAndTheBet()
    {
        var host = ToBetting();
        host.Press("BetChange 70");
        host.Press("HorseChoice 2");
        host.Press("Confirm");
        Assert.Equal(2, PlayerPrefs.GetInt("Horse"));
        Assert.Equal(70, PlayerPrefs.GetInt("Bet"));
    }

    [Fact]
    public void RaceCountsDownRunsTheHorsesAndNamesTheWinner()
    {
        var host = ToRace(1, 100);
        var horses = host.Scene.Where(obj => obj.name.StartsWith("Horse")).ToList();
        host.Run(5);

        // Each horse runs, its animation at half its speed factor: 450 units a second at factor 1.
        foreach (var horse in horses)
        {
            var animator = horse.GetComponent<Animator>();
            var x = horse.transform.position.x;
            host.Frame();
            Assert.True(animator.GetBool("Movement"));
            Assert.InRange(animator.speed, 0.25f, 0.5f);
            Assert.Equal(animator.speed * 2 * 450 / 60, horse.transform.position.x - x, 0.01);
        }

        host.Run(15);
        var countdown = output.ToString().Split(Environment.NewLine).Where(line => line.StartsWith("Countdown"));
        Assert.Equal(new[] { "Countdown: 3", "Countdown: 2", "Countdown: 1", "Countdown: Go!", "Countdown: hidden" }, countdown);
        Assert.DoesNotContain(host.Scene, obj => horses.Contains(obj));
        Assert.Matches("^Horse [1-4] has won the race! ", Text(host, "Finish"));
    }

    [Theory]
    [InlineData(new[] { 1 }, "Horse 2 has won the race! Your choice was correct.", 400)]
    [InlineData(new[] { 2 }, "Horse 3 has won the race! Your choice was wrong.", 200)]
    [InlineData(new[] { 2, 3 }, "Horse 3 has won the race! Your choice was wrong.", 200)]
    public void ResultIsScoredOnceForTheFirstHorseOnTheLine(int[] onLine, string message, int coins)
    {
        var host = ToRace(1, 100);
        foreach (var horse in onLine.Select(lane => Find(host, "Horse " + (lane + 1))))
        {
            horse.transform.position = new Vector3(2000, horse.transform.position.y, 0);
        }

        host.Run(1);
        Assert.StartsWith(message, Text(host, "Finish"));
        Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
    }
}
