namespace PlaygroundSplines{
	/// <summary>
	/// A type specifying how handles should be drawn
	/// </summary>
	public enum SplineMode
	{
		/// <summary>
		/// Values are implicit: Vector3 is 0 and Transform is 1.
		/// </summary>
		Vector3,
		Transform
	}
}
