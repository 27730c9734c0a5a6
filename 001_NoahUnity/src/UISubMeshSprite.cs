/*
 * A sprite that shows one whole texture through its own submesh material, registering and
 * unregistering itself through the manager's sub-sprite methods.
 */
using UnityEngine;
using PeltaTec.UIToolkit;


public class UISubMeshSprite : UISprite
{
	public UISubMeshSprite( UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame ) : base( frame, depth, uvFrame )
	{
		manager.addSubSprite( this );
	}


	public static UISubMeshSprite create( UIToolkit manager, Texture texture, int xPos, int yPos, int depth )
	{
		// Runs before construction, because the constructor's addSubSprite binds to the last
		// material.
		manager.addSubMaterial( texture );

		var frame = new Rect( xPos, yPos, texture.width, texture.height );
		var uvFrame = new UIUVRect( 0, 0, texture.width, texture.height, new Vector2( texture.width, texture.height ) );
		var sprite = new UISubMeshSprite( manager, frame, depth, uvFrame );

		return sprite;
	}


	public override void destroy()
	{
		manager.removeSubSprite( this );
	}
}
