/*
 * Holds a 2D transform made of origin, scale, rotation in degrees and two reflection flags; it
 * starts as identity and is filled by copying another instance or by reading from a binary stream.
 */
namespace live2d {
	class AffineEnt:ISerializableV2{
		internal float originX;
		internal float originY;
		internal float scaleX;
		internal float scaleY;
		internal float rotateDeg;
		internal bool  reflectX;
		internal bool  reflectY;

		internal AffineEnt(){
			originX=0;		//0,0
			originY=0;
			scaleX=1;		//1,1
			scaleY=1;
			rotateDeg=0;	//rotate degree
			reflectX=false;
			reflectY=false;
		}
		
		internal void init(AffineEnt ent){
			originX = ent.originX;
			originY = ent.originY;
			scaleX = ent.scaleX;
			scaleY = ent.scaleY;
			rotateDeg = ent.rotateDeg;
			reflectX = ent.reflectX;
			reflectY = ent.reflectY;
		}
		public void readV2(BReader br) {
			this.originX     = br.readFloat();
			this.originY     = br.readFloat();
			this.scaleX      = br.readFloat();
			this.scaleY      = br.readFloat();
			this.rotateDeg   = br.readFloat();

			// Reflection flags are only stored in format version 10 and later; older data leaves
			// them at their current values.
			if( br.getFormatVersion() >= 10){
				this.reflectX    = br.readBoolean();
				this.reflectY    = br.readBoolean();
			}
		}			
	}
}
