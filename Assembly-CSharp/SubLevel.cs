 
 /// <summary>
 /// Holds a sub-level's type, integer id and three public byte fields.
 /// </summary>
 public class SubLevel
 {
     public byte cX, cZ;
     public byte cF;
     public LevelTypes type;
     public int id;
 
     public SubLevel() { }
 }
