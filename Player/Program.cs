// Player: the host example that does Unity's part (DESIGN.md). Filled in by the host work.
public static class Program
{
	public static int Main(string[] args) => 0;
}
