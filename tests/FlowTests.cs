// Rules of the game's screens that the jobs rest on, played through the interface.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlowTests
{
    /// <summary>
    /// Builds the race for the given track, copies its middle points into a new list, then pauses
    /// and goes home, so the next call starts again from the main menu that ToRace begins from.
    /// </summary>
    static List<Vector3> TrackOf(int track)
    {
        Play.ToRace(track);
        List<Vector3> points = new List<Vector3>(Main.RaceSplineMiddlePoints);
        Play.TapOn(Main.PauseButtonTransform);
        Play.TapOn(Main.HomeButtonTransform);
        return points;
    }

    [Fact]
    public void TheSameTrackNumberGivesTheSameTrack()
    {
        Play.Start();
        List<Vector3> five = TrackOf(5);
        // ToRace turns track n into seed n - 1, so tracks 5 and 6 are neighbouring seeds; list
        // equality here compares the points one by one.
        Assert.Equal(five, TrackOf(5));
        Assert.NotEqual(five, TrackOf(6));
    }

    [Fact]
    public void ButtonsPressInsideTheirPlacedRectangleOnly()
    {
        Play.Start();
        Rect r = Play.Place(Main.RacePlayButtonTransform);
        // Place gives the centre and size as screen fractions, so x minus half the width is the
        // left edge; these two taps land 0.005 outside the left and top edges, the third 0.005
        // inside the top-left corner.
        Play.Tap(new Vector2(r.x - r.width * 0.5f - 0.005f, r.y));
        Play.Tap(new Vector2(r.x, r.y + r.height * 0.5f + 0.005f));
        Assert.Equal(Main.MenuScreens.MainMenu, Main.CurrentScreen);
        Play.Tap(new Vector2(r.x - r.width * 0.5f + 0.005f, r.y + r.height * 0.5f - 0.005f));
        Assert.Equal(Main.MenuScreens.CarChoosing, Main.CurrentScreen);

        // A plane parented to another keeps the screen size asked.
        Play.ToRace();
        Main.TextPlane count = Main.CarCheckpointsCountTextPlane;
        Assert.Same(Main.CheckpointsWordTextPlane.tPlane, count.tPlane.parent);
        Rect c = Play.Place(count.tPlane);
        Assert.Equal(count.tSize, c.width, 4);
        Assert.Equal(count.tSize * Main.ResolutionAspect, c.height, 4);
        Assert.Equal(count.tPosition.x, c.x, 4);
    }
}
