/*
 * Builds a vertical column of randomly placed, coloured background sprites and tints the overlay
 * and camera background to match. Awake creates the lists, Start spawns the first batch, and Reset
 * destroys every piece and cloud before spawning again. Piece colours step through the colours
 * array, while the overlay blends toward the next overlays entry as the player climbs.
 */
using UnityEngine;
using Extensions;
using System.Collections.Generic;
using NaughtyAttributes;

public class BackgroundManager : Singleton<BackgroundManager>
{
	const float CLOUD_CHANCE = 0.5f;

	[SerializeField] Color[] colours;
	[SerializeField] Color[] overlays;
	[SerializeField] Sprite[] sprites;
	[SerializeField] Sprite[] cloudSprites;
	[SerializeField] Vector3 startPos;
	[SerializeField] Vector3 gap;


	[SerializeField] SpriteRenderer piecePrefab;
	[SerializeField] SpriteRenderer overlay;
	[SerializeField] SpriteRenderer cloudPrefab;

	public int testIndex;
	public float backgroundLerp;

	int currentColour;
	int overlayC;

	List<SpriteRenderer> pieces;
	List<SpriteRenderer> clouds;

	protected override void Awake()
	{
		base.Awake();
		pieces = new List<SpriteRenderer>();
		clouds = new List<SpriteRenderer>();
	}

	void Start () {
		BackgroundManager.Instance.SpawnPieces();
	}

	public void Reset()
	{
		if (pieces != null)
		{
			for (int i = 0; i < pieces.Count; i++)
			{
				if (pieces[i] != null)
					Destroy(pieces[i].gameObject);
			}

			pieces.Clear();
		}
		if (clouds != null)
		{
			for (int i = 0; i < clouds.Count; i++)
			{
				if (clouds[i] != null)
					 Destroy(clouds[i].gameObject);
			}

			clouds.Clear();
		}

		SpawnPieces();
	}

	public void SpawnPieces(int c = -1)
	{
		if (c < 0)
			c = Random.Range(0, colours.Length);

		currentColour = c;
		// Continues one gap past the last piece, or starts at startPos when the list is empty.
		Vector3 nextPos = pieces.Count == 0 ? startPos : pieces.Last().transform.localPosition + gap;

		// overlays is indexed with a value below colours.Length, so it needs at least as many
		// entries as colours.
		overlayC = currentColour % colours.Length;
		Color overlayColour = overlays[overlayC];
		overlayColour.a = 0.65f;
		overlay.color = overlayColour;
		Camera.main.backgroundColor = Color.Lerp(colours[currentColour % colours.Length], Color.black, backgroundLerp); ;

		SpawnFrom(nextPos);
	}

	public void NextOverlay()
	{
		overlayC++;
		overlayC = overlayC % overlays.Length;
		Color overlayColour = overlays[overlayC];
		overlayColour.a = 0.65f;
		overlay.color = overlayColour;
	}

	public void UpdateOverlay()
	{
		var index = (overlayC + 1) % overlays.Length;
		// t is the fraction of OVERLAY_CHANGE climbed since the last overlay change. Color.Lerp
		// clamps it to 0–1, so the blend holds at the next colour until NextOverlay advances
		// overlayC.
		var t = (PlayerController.Instance.transform.position.y - PlayerController.Instance.lastOverlayChange.y) / PlayerController.OVERLAY_CHANGE;
		Color overlayColour = Color.Lerp(overlays[overlayC], overlays[index], t);
		overlayColour.a = 0.65f;
		overlay.color = overlayColour;
	}

	void SpawnFrom(Vector3 pos)
	{
		// Three pieces per colour. For example, from an empty column with currentColour 1 and four
		// colours, pieces 0–2 blend colour 1 toward colour 2 at 0, 1/3 and 2/3, and piece 3 moves
		// currentColour to 2.
		for(int i = 0; i < colours.Length * 3; i++)
		{
			if (i % 3 == 0 && pieces.Count > 0)
				currentColour++;

			// Even pieces go to the left half and odd ones to the right, so the column zigzags.
			if (i % 2 == 0)
				pos.x = Random.Range(-3f, 0.0f);
			else
				pos.x = Random.Range(0.0f, 3f);
			var piece = Instantiate(piecePrefab, transform);
			pieces.Add(piece);
			piece.sprite = sprites.Random();
			piece.transform.localPosition = pos;
			var colour = Color.Lerp(colours[currentColour % colours.Length], colours[(currentColour + 1) % colours.Length], (i % 3) / 3f);

			foreach (var p in piece.GetComponentsInChildren<SpriteRenderer>()) {
				p.color = colour;
				// Later pieces get a higher sorting order and draw on top.
				p.sortingOrder = pieces.Count;
			}
			pos += gap;
		}
	}

	[ContextMenu("Add More")]
	public void SpawnMore()
	{
		SpawnFrom(pieces.Last().transform.localPosition);
	}
}
