using System.Linq;
using UnityEngine;
using Xunit;

public class SkillFireTests
{
	static Rect RectOf(string text) { return GUI.drawn.First(c => c.text == text && c.kind == "button").rect; }
	static void Tap(Play play, Rect r) { play.Run("tap " + (int)(r.x + r.width / 2) + " " + (int)(Screen.height - r.y - r.height / 2)); }

	[Fact]
	public void AnEquippedSkillFiresFromItsKeyAndWaitsItsCooldown()
	{
		Play play = Play.NewGame("Newbie");
		Object.FindObjectOfType<Player_Control>().skillPointsAvaliable = 1;
		play.Run("frames 2").TapObject("SkillButton");
		Rect multishot = RectOf("multishot");
		Tap(play, new Rect(multishot.xMax, multishot.y, 10, 10));
		Tap(play, multishot);
		Tap(play, RectOf("texSlotEmpty"));
		Material fx = Object.FindObjectOfType<Skillbutton_Control>().fxObject[0].GetComponent<Renderer>().material;
		play.Run("press texBtClose", "seconds 4.5");
		Assert.Equal(new Vector2(0.5f, 0.5f), fx.mainTextureOffset);
		play.Run("seconds 1");
		Assert.Equal(new Vector2(0.5f, 0.5f), fx.mainTextureOffset);
		play.Run("key Alpha1", "seconds 1");
		Assert.Equal(0f, fx.mainTextureOffset.x);
		Assert.InRange(fx.mainTextureOffset.y, 0.01f, 0.49f);
	}
}
