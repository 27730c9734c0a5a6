namespace PeltaTec.UIToolkit
{
  /// <summary>
  /// One frame of a texture atlas.
  /// </summary>
  public struct UITextureInfo
  {
    public UIUVRect uvRect;
  }
}
