/*
 * Gives a sprite hierarchy one shared material whose main and additive colors can be tweened.
 * Start builds the material from a named shader and installs it on the child sprite renderers. The
 * Set methods and WhiteFX then tween MaterialColor or AdditiveColor through HOTween. Each first
 * completes any running tween with the same id, so the new tween starts from that tween's end
 * value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;





public class SpriteAdditiveColorControl : MonoBehaviour
{
	//--------------------------------------------------------//
	//	VARIABLES
	//--------------------------------------------------------//
	private Material materialSpriteAdditiveColor;
	
	
	[Beebyte.Obfuscator.SkipRename]
	public Color MaterialColor
	{
		// The material is only created in Start, so reading or writing either color before Start
		// runs dereferences null.
		get { return materialSpriteAdditiveColor.color; }
		set { materialSpriteAdditiveColor.color = value; }
	}
	
	[Beebyte.Obfuscator.SkipRename]
	public Color AdditiveColor
	{
		get { return materialSpriteAdditiveColor.GetColor("_AdditiveColor"); }
		set { materialSpriteAdditiveColor.SetColor("_AdditiveColor", value); }
	}
	
	void Start()
	{
		// One material instance is shared by every matched child renderer, so one color change
		// affects all of them at once.
		materialSpriteAdditiveColor = new Material(Shader.Find("Lannovia/Sprites/Default"));
		
		SpriteRenderer[] spriteRendererList = GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < spriteRendererList.Length; ++i)
		{
			
			// Only renderers whose current material name starts with "Sprites" are switched; the
			// true argument includes inactive children.
			if (spriteRendererList[i].material.name.StartsWith("Sprites"))
				spriteRendererList[i].material = materialSpriteAdditiveColor;
		}
		
		Renderer[] rendererList = GetComponentsInChildren<Renderer>(true);
		for(int i=0;i<rendererList.Length;i++)
		{
			Renderer r = rendererList[i];
			
			if(r!=null && r.sharedMaterial != null && r.sharedMaterial.shader != null )
			if( r.sharedMaterial.shader.name.CompareTo("Lannovia/Sprites/Default") != 0)
			{
				
				// A shared material using any other shader gets the shader that Shader.Find
				// returns for the same name; if none is found, the material is left as it is.
				Shader su = Shader.Find(r.sharedMaterial.shader.name);
				if(su)
				{
					rendererList[i].sharedMaterial.shader = su;
				}
			}
		}
		
		MaterialColor = new Color(1f, 1f, 1f, 1f);
	}

	public void SetMaterialColor(Color color, float duration)
	{
		string id = "material_color" + GetInstanceID();
		
		List<IHOTweenComponent> idTweenList = HOTween.GetTweensById(id, false);
		for (int i = 0; i < idTweenList.Count; ++i)
		{
			idTweenList[i].Complete();
		}
		
		Sequence sequence = new Sequence();
		// HOTween finds the property by this string, so renaming MaterialColor or AdditiveColor
		// breaks the tween without a compile error.
		sequence.Append(HOTween.To(this, duration, new TweenParms().Prop("MaterialColor", color)));
		sequence.id = id;
		sequence.Play();
	}
	
	public void SetAdditiveColor(Color color, float duration)
	{
		string id = "additive_color_" + GetInstanceID();
		
		List<IHOTweenComponent> idTweenList = HOTween.GetTweensById(id, false);
		for (int i = 0; i < idTweenList.Count; ++i)
		{
			idTweenList[i].Complete();
		}
		
		Sequence sequence = new Sequence();
		sequence.Append(HOTween.To(this, duration, new TweenParms().Prop("AdditiveColor", color)));
		sequence.id = id;
		sequence.Play();
	}
	
	public void WhiteFX(float intervalTime = 0f, float fadeInTime = 0.1f, float fadeOutTime = 0.1f)
	{
		// This is the same id as SetAdditiveColor, so a flash and an additive fade each complete
		// the other's running tween. MaterialColor tweens use a different id and run
		// independently.
		string id = "additive_color_" + GetInstanceID();
		
		List<IHOTweenComponent> idTweenList = HOTween.GetTweensById(id, false);
		for (int i = 0; i < idTweenList.Count; ++i)
		{
			idTweenList[i].Complete();
		}
		
		Sequence sequence = new Sequence();
		// With the defaults, the flash lasts 0.1 + 0 + 0.1 = 0.2 seconds: a fade to white at zero
		// alpha, a hold, then a fade to black at zero alpha.
		sequence.Append(HOTween.To(this, fadeInTime, new TweenParms().Prop("AdditiveColor", new Color(1f, 1f, 1f, 0f))));
		sequence.AppendInterval(intervalTime);
		sequence.Append(HOTween.To(this, fadeOutTime, new TweenParms().Prop("AdditiveColor", new Color(0f, 0f, 0f, 0f))));
		sequence.id = id;
		sequence.Play();
	}
}
