namespace PlaygroundSplines {
	/// <summary>
	/// A type specifying how the edges of a bezier curve behave when modifying a single part of the curve
	/// </summary>
    public enum BezierControlPointMode {
	
		/// <summary>
		/// Keeps the points of the edge aligned but doesn't care about the relative distance between them
		/// </summary>
        Aligned,
		
		/// <summary>
		/// Keeps the points mirrored on the edges
		/// </summary>
        Mirrored,
		
		/// <summary>
		/// Doesn'z care about alignment or mirroring
		/// </summary>
        Free,
    }
}
