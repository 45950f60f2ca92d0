/*
 * Compile-time switches for debug dumps, draw-step tracing, draw-command cache and batch handling,
 * and error throwing; because they are const, branches on them are fixed at compile time.
 */
namespace live2d{
	class DebugFlags{
		
		internal const bool DUMP_PARTS_ID									= false;
		internal const bool DUMP_DEFORMER_ID								= false;
		internal const bool DUMP_DRAWABLE_ID								= false;
		internal const bool DUMP_PARAMETER_ID								= false;
		
		internal const bool DUMP_TEXTURE									= false;
		
		
		internal const bool DUMP_WARN = false;
		internal const bool DUMP_IO = false;
		
		internal const bool MESSAGE_FOR_DEVELOPER							= false;
		
		
		internal const bool ENABLE_DRAW_STEP								= false;
		internal const bool ENABLE_DRAW_COMMAND_NAME						= false;
		
		internal const bool DISABLE_DRAW_COMMAND_CACHE						= false;
		internal const bool DISABLE_DRAW_COMMAND_BATCH						= false;

		
		internal const bool THROW_ERROR										= false;

		/// <summary>
		/// The only flag here set to true.
		/// </summary>
		internal const bool SEARCH_SHADER									= true;
	}
}
