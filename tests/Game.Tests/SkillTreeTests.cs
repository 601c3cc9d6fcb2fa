using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTreeTests
{
	static Rect RectOf(string text) { return GUI.drawn.First(c => c.text == text && c.kind == "button").rect; }
	static void Tap(Play play, Rect r) { play.Run("tap " + (int)(r.x + r.width / 2) + " " + (int)(Screen.height - r.y - r.height / 2)); }
	static void Raise(Play play, string skill) { Rect r = RectOf(skill); Tap(play, new Rect(r.x + r.width, r.y, 10, 10)); }

	[Fact]
	public void SkillPointsRaiseASkillWithinTheRulesAndItStaysEquippedAfterASave()
	{
		Play play = Play.Continue().TapObject("SkillButton");
		Assert.True(play.Shows("Skill points: 3"));
		Assert.True(play.Shows("0/5"));
		Assert.Equal(6, GUI.drawn.Count(c => c.text == "texButtonPlus"));
		Raise(play, "multishot");
		Raise(play, "multishot");
		Assert.True(play.Shows("2/5") && play.Shows("Skill points: 1"));
		Raise(play, "bash");
		Assert.True(play.Shows("Skill points: 0"));
		Assert.DoesNotContain("texButtonPlus", play.Screen());
		Tap(play, RectOf("multishot"));
		Tap(play, GUI.drawn.First(c => c.text == "texSlotEmpty").rect);
		Assert.True(play.Shows("multishot_button"));
		play.Run("press texBtClose");
		Assert.False(play.Shows("Skill points: 0"));

		Engine.SendToAll("OnApplicationPause", true);
		play = Play.Continue(keep: true).TapObject("SkillButton");
		Assert.True(play.Shows("2/5") && play.Shows("multishot_button"));
	}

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
