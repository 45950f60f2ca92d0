/*
 * Shared constants for vertex layout, interpolation limits and float tolerances.
 */
namespace live2d{
	public class Def{
		
		// define
		
		public const int VERTEX_TYPE_OFFSET0_STEP2		= 1;
		public const int VERTEX_TYPE_OFFSET2_STEP5		= 2;
		
		public const int VERTEX_OFFSET					= 0;
		public const int VERTEX_STEP					= 2;
		/// <summary>
		/// Equals VERTEX_TYPE_OFFSET0_STEP2, which matches VERTEX_OFFSET 0 and VERTEX_STEP 2.
		/// </summary>
		public const int VERTEX_TYPE					= 1; // 頂点のタイプ
		
		public const int MAX_INTERPOLATION				= 5;
		public const int PIVOT_TABLE_SIZE				= 65;
		
		public const float GOSA					= 0.0001f;
		public const float VALUE_MIN			= 0.001f; // 範囲外の値についての不具合対応
		public const int VALUE_MIN_PRECISION	= 3;
		
		
		public Def () {
		}
	}
}
