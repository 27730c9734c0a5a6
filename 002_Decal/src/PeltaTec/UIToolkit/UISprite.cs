using UnityEngine;

namespace PeltaTec.UIToolkit
{
  /// <summary>
  /// A quad of a manager's mesh: where it lies (frame, in pixels), its depth and which part of the
  /// texture it shows (uvFrame). The manager sets index and manager when it adds the sprite.
  /// </summary>
  public class UISprite
  {
    public Rect frame;
    public int depth;
    public UIUVRect uvFrame;

    public int index { get; internal set; }
    public UIToolkit manager { get; internal set; }

    public UISprite(Rect frame, int depth, UIUVRect uvFrame)
    {
      this.frame   = frame;
      this.depth   = depth;
      this.uvFrame = uvFrame;
      index        = -1;
    }

    public virtual void destroy()
    {
      if (manager != null) {
        manager.removeSprite(this);
      }
    }
  }
}
