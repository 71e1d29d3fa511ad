/*
 * Makes a fading sprite object: a SpriteRenderer with the given sprite, sorting order and sorting
 * layer, plus a FadeObjectComponent. It is placed at a world position, then parented; Unity keeps
 * that world position when the parent changes. A null sprite gives an object named "sprite".
 */
using UnityEngine;

public class SpriteBuilder {
	public static GameObject NewSpriteFader (Sprite sprite, Vector3 position, int sortingOrder, Transform parent, string sortingLayerName) {
		GameObject go = new GameObject(sprite == null ? "sprite" : sprite.name);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
		spriteRenderer.sortingOrder = sortingOrder;
		spriteRenderer.sortingLayerName = sortingLayerName;
		go.AddComponent<FadeObjectComponent>();
		go.transform.position = position;
		go.transform.parent = parent;
		return go;
	}
}
