/*
 * Extends the sprite manager so single sprites can draw with their own material. subIndices
 * records, for each sprite slot, which renderer material (and so which submesh) it uses, with 0
 * meaning the base material. addSubMaterial appends a textured copy of the base material, and
 * addSubSprite binds a sprite to the newest one. removeSubSprite deletes that material and shifts
 * higher indices down. Each change sets subMeshChanged so updateMeshProperties regroups the
 * triangles into submeshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PeltaTec.UIToolkit;


public class UISpriteManager2 : UISpriteManager
{
	protected bool subMeshChanged;
	protected int[] subIndices = new int[]{};


	protected override int expandMaxSpriteLimit( int count )
	{
		// call super first and get our base max size
		int returnValue = base.expandMaxSpriteLimit( count );

		// resize our subIndices
		var temp = subIndices;
		// Grows in step with the base sprite arrays so subIndices[sprite.index] stays in range;
		// the new slots start at 0, the base material.
		subIndices = new int[subIndices.Length + count];
		temp.CopyTo( subIndices, 0 );

		return returnValue;
	}


	protected void updateMeshProperties()
	{
		if( vertCountChanged )
			subMeshChanged = true;

		base.updateMeshProperties();

		if( subMeshChanged )
		{
			subMeshChanged = false;

			// clear the old indices
			_mesh.triangles = null;
			// One submesh per renderer material, so submesh i draws with materials[i].
			_mesh.subMeshCount = _meshRenderer.GetComponent<Renderer>().materials.Length;

			var indicesForZero = new List<int>();
			for( var i = 0; i < _sprites.Length; i++ )
			{
				var newIndices = new int[6];
				// Each sprite owns six consecutive triangle indices, two triangles, starting at i
				// * 6.
				Array.Copy( triIndices, i * 6, newIndices, 0, 6 );

				if( subIndices[i] == 0 )
					indicesForZero.AddRange( newIndices );
				else
					_mesh.SetTriangles( newIndices, subIndices[i] );
			}

			// Base-material sprites are gathered and set in one call, because SetTriangles
			// replaces the whole triangle list of a submesh.
			_mesh.SetTriangles( indicesForZero.ToArray(), 0 );
		}
	}


	public void addSubMaterial( Texture texture )
	{
		var mats = new List<Material>();
		mats.AddRange( _meshRenderer.GetComponent<Renderer>().materials );

		var mat = new Material( material.shader );
		mat.CopyPropertiesFromMaterial( material );
		mat.mainTexture = texture;
		mats.Add( mat );

		_meshRenderer.GetComponent<Renderer>().materials = mats.ToArray();
	}


	public Material getSubMaterial( UISprite sprite )
	{
		var materialIndex = subIndices[sprite.index];
		return _meshRenderer.GetComponent<Renderer>().materials[materialIndex];
	}


	public Vector2 getSubTextureSize( UISprite sprite )
	{
		var materialIndex = subIndices[sprite.index];
		if( materialIndex > 0 )
		{
			var texture = getSubMaterial( sprite ).mainTexture;
			if( texture != null )
				return new Vector2( texture.width, texture.height );
		}
		return textureSize;
	}


	public void addSubSprite( UISprite sprite )
	{
		addSprite( sprite );
		// Binds to the material added last, so addSubMaterial must run before this.
		subIndices[sprite.index] = _meshRenderer.GetComponent<Renderer>().materials.Length - 1;
		subMeshChanged = true;
	}


	public void removeSubSprite( UISprite sprite )
	{
		var removedSubMeshIndex = subIndices[sprite.index];
		var mats = new List<Material>( _meshRenderer.GetComponent<Renderer>().materials );
		mats.RemoveAt( removedSubMeshIndex );
		_meshRenderer.GetComponent<Renderer>().materials = mats.ToArray();
		removeSprite( sprite );

		subIndices[sprite.index] = 0;
		// Example: removing material 2 of materials 0–3 moves sprites on 3 down to 2 so they keep
		// their texture.
		for( var i = 0; i < _sprites.Length; i++ )
		{
			if( subIndices[i] > removedSubMeshIndex )
				subIndices[i]--;
		}

		subMeshChanged = true;
	}
}
