/*
 * Checks how the pause menu and the paint selector gate and feed the building controls, reading
 * the scene's state line after each command and the preview brick's colour data.
 */
using UnityEngine;
using Xunit;

public class GUIsTests : SceneTest
{
	[Fact]
	public void WhilePausedTheBuildingControlsDoNothing()
	{
		// While the game is paused, the spawn, the build-mode toggle and the paint window are
		// ignored; after unpausing the mode is still manual.
		Assert.Contains("windows: PauseMenu | build: manual, shift: default | floor: 81 tiles | paused", Run("Pause Game"));
		Assert.Contains("preview: none", Run("Get Brick Cat 1", "Toggle Build Method", "Open PaintGUI"));
		Assert.Contains("windows: none | build: manual", Run("Pause Game"));
		Assert.DoesNotContain("paused", Run("Get Brick Cat 1"));
		// Cancel is ignored while paused too, so the preview stays.
		Assert.Contains("preview: Brick 1x1", Run("Pause Game", "Cancel Brick"));
	}

	[Fact]
	public void TheSwatchesOfThePaintSelectorRecolourThePreviewAtOnce()
	{
		Run("Get Brick Cat 1");
		Assert.Contains("windows: PaintSelector", Run("Open PaintGUI"));
		Assert.Contains("colour (0, 0, 1)", Run("click Blue"));
		AssertColor(new Color(0, 0, 1), Preview);
		// Opening the paint GUI again closes it, and a swatch clicked while it is closed leaves
		// the colour blue.
		Assert.Contains("windows: none", Run("Open PaintGUI"));
		Assert.Contains("colour (0, 0, 1)", Run("click Green"));

		// Random colour: each new brick, and the preview after each plant.
		Run("click RandomColor", "Get Brick Cat 1");
		var first = Scene.Building.brData.color;
		Assert.False(first == new Color(0, 0, 1));
		Run("Plant Brick");
		Assert.False(first == Scene.Building.brData.color);
	}

	[Fact]
	public void APlantErrorShowsForTwoSecondsAfterTheLastRefusal()
	{
		Run("Get Brick Cat 1", "Plant Brick");
		Assert.Contains("error: \"Blocked by another brick\"", Run("Plant Brick"));
		Assert.Contains("error: \"Nothing to connect to\"", Run("wait 90", "Shift Brick Y +1", "Shift Brick X +1", "Plant Brick"));
		// Past the first refusal's two seconds.
		Assert.Contains("error: \"Nothing to connect to\"", Run("wait 60"));
		// The second refusal restarted the two seconds; 125 frames after it the message is empty.
		Assert.Contains("error: \"\"", Run("wait 65"));
	}
}
