/// <summary>
/// Names two camera positioning modes; ChunkMiddle is value zero, so an unset field defaults to it.
/// </summary>
public enum CameraPositioningMode {
    ChunkMiddle, Follow
}
