using UnityEngine;

public class textureSheet_anim : MonoBehaviour {

	public int		materialIndex;			//sub mat
	public int		uTiles;					//x
	public int		vTiles;					//y
	public float	frameTime;				//speed

	private Material mat;

	private float	lastFrame;
	private Vector2	pos;

	void Start () {
		Initialize();
	}
	
	public void Initialize () {
	
		// Renderer.materials gives this renderer its own material copies, so others sharing the
		// material are not animated. materialIndex must be below the material count.
		mat = GetComponent<Renderer>().materials[materialIndex];
		//get material tiling for sheet
		mat.mainTextureScale = new Vector2( 1f / (float)uTiles, 1f / (float)vTiles);
		//start on the top row
		pos = new Vector2( 0f, 1f - 1f / (float)vTiles);
		mat.mainTextureOffset = pos;
		//initialize lastframe
		lastFrame = Time.time;
	}

	void Update () {
		//if last frame + animations frame time is reached
		float time = Time.time - lastFrame;
		
		// At most one frame advances per Update. Resetting lastFrame to Time.time drops any
		// overshoot.
		if( time > frameTime ){


			//increase in x
			pos.x += 1.0f / (float)uTiles;

			if( pos.x >= 1.0f){
			
				//next row
				pos.x = 0f;
				pos.y -= 1.0f / (float)vTiles;

				// The limit is half a row below zero, so the bottom row at y near 0 still plays
				// despite float rounding before wrapping to the top.
				if(pos.y < -0.5f / (float)vTiles){
					pos.y = 1f - 1f / (float)vTiles;
				}
			}
		
			mat.mainTextureOffset = new Vector2( pos.x, pos.y);
		
			lastFrame = Time.time;
		}
	}
}
