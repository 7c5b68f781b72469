// E9 drag waits: a Draggable dropped (Player's "drag") on its own zone applies, on another's zone is wrong, elsewhere goes back.
using Dramevio.PreSchool;
using UnityEngine;
using Xunit;

public class DragApplyTests
{
	[Fact]
	public void DropOnOwnZoneAppliesOnOtherZoneIsWrongElsewhereReturns()
	{
		using (GameFixture game = new GameFixture())
		{
			game.Player.Open("Draggable");
			Draggable a = Tool("A", "ZoneA");
			Draggable b = Tool("B", "ZoneB");
			new GameObject("Floor").transform.position = new Vector3(300, 300, 0);
			Vector3 start = a.transform.position;

			WaitForDragApply waiter = new WaitForDragApply(new[] { a, b });
			game.Do("drag A Floor");
			Assert.True(waiter.MoveNext());
			Assert.Equal(start, a.transform.position);

			game.Do("drag A ZoneB");
			Assert.False(waiter.MoveNext());
			Assert.False(waiter.Success);
			Assert.Same(a, waiter.Current);
			Assert.Equal(start, a.transform.position);
			Assert.False(b.UserInteractionEnabled);

			waiter = new WaitForDragApply(new[] { a, b });
			game.Do("drag A ZoneA");
			Assert.False(waiter.MoveNext());
			Assert.True(waiter.Success);
		}
	}

	static Draggable Tool(string name, string zone)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(name == "A" ? 10 : 60, 10, 0);
		Draggable tool = go.AddComponent<Draggable>();
		tool.DragApplyZone = new GameObject(zone);
		tool.DragApplyZone.transform.position = new Vector3(name == "A" ? 100 : 200, 100, 0);
		return tool;
	}
}
