/*
 * Keeps a 256x256 shadow mask in a CPU-side Color array, bound as _ShadowTex on every listed
 * material. AddObject multiplies alpha over a disc and RemoveObject divides by the same factors,
 * so the returned ShadowData must be handed back unchanged. The anomaly pair adds and subtracts a
 * colour over random cells replayed from a stored seed. Edits are batched into one upload in
 * LateUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShadowsController : CachedMonoBehaviour {

	public class ShadowData{
		public int x,z;
		public int size;
		public float mult = 1f;
		
		public ShadowData(int x, int z, int size, float mult){
			this.x = x;
			this.z = z;
			this.size = size;
			this.mult = mult;
		}
	}
	/// <summary>
	/// size and size2 are the halved x and z extents, seed replays the cell choice, and col.a holds
	/// the alpha factor.
	/// </summary>
	public class ShadowAnomalyData{
		public int x,z;
		public int size;
		public Color col = Color.white;
		public int seed, size2;
		public float density;
		
		public ShadowAnomalyData(int x, int z, int size, Color col, int seed, int size2, float density){
			this.x = x;
			this.z = z;
			this.size = size;
			this.col = col;
			this.seed = seed;
			this.size2 = size2;
			this.density = density;
		}
	}
	
	public const float meterToTexel = 1f;
	private const int shadowsTexSize = 256;
	private const float textureUploadDelay = 1f;
	public List<Material> shadowedMaterials = new List<Material>();
	[System.NonSerializedAttribute]
	[HideInInspector]
	private Texture2D shadowsTex;
	
	private static ShadowsController _S = null;
	private static bool isSet;
	private float textureUpdateTime = 0f;
	/// <summary>
	/// Row-major 256x256 mask indexed x + z * 256; alpha starts at 1 and shadows lower it.
	/// </summary>
	Color[] UsedBytes = new Color[65536];
	
	
	/// <summary>
	/// The first access searches the scene and runs Awake itself; later accesses return the cached
	/// result, even null, until OnDestroy resets the flag.
	/// </summary>
	public static ShadowsController S {
		get {
			if (!isSet){
				_S = GameObject.FindObjectOfType<ShadowsController>();
				if (_S != null)
					_S.Awake();
				isSet = true;
			}
			
			return _S;
		}
	}

	void Awake(){
		if (isSet)
			return;
		isSet = true;

		// Low-end devices and a missing or empty material list get a 1x1 placeholder and a
		// disabled component, so LateUpdate never uploads.
		if (Useful.IsJunkDevice()){
			shadowsTex = new Texture2D(1,1, TextureFormat.RGBA32, false);
			shadowsTex.wrapMode = TextureWrapMode.Repeat;
			shadowsTex.SetPixel(0,0, new Color(0,0,0,1f));
			enabled = false;
			return;
		}
		if (shadowedMaterials == null){
			shadowsTex = new Texture2D(1,1, TextureFormat.RGBA32, false);
			shadowsTex.wrapMode = TextureWrapMode.Repeat;
			shadowsTex.SetPixel(0,0, new Color(0,0,0,1f));
			enabled = false;
			return;
		}
		if (shadowedMaterials.Count == 0){
			shadowsTex = new Texture2D(1,1, TextureFormat.RGBA32, false);
			shadowsTex.wrapMode = TextureWrapMode.Repeat;
			shadowsTex.SetPixel(0,0, new Color(0,0,0,1f));
			enabled = false;
			return;
		}
		
		
		_S = this;
		
		shadowsTex = new Texture2D(shadowsTexSize,shadowsTexSize, TextureFormat.RGBA32, false);
		shadowsTex.wrapMode = TextureWrapMode.Repeat;
		
		// Initialize the texture
		Color basecolor = new Color (0, 0, 0, 1f);
		for(int i = 0 ; i < shadowsTexSize ; i++){
			for(int j = 0 ; j < shadowsTexSize ; j++){
				UsedBytes[i + j * shadowsTexSize] = basecolor;
			}
		}
		shadowsTex.SetPixels(UsedBytes); // Upload to the GPU
		shadowsTex.Apply();
		
		int _shadowTexPropertyID = Shader.PropertyToID("_ShadowTex");
		for(int ii = 0;ii < shadowedMaterials.Count; ii++){
			shadowedMaterials[ii].SetTexture (_shadowTexPropertyID, shadowsTex);
		}
	}
	
	void OnDestroy(){
		_S = null;
		isSet = false;
	}
	
	
	public ShadowData AddObject(Vector3 position, int shadSize, float colorMult, out bool showError){
		
		showError = false;
		// Halved rounding up: 1 gives 1, 3 and 4 give 2; zero or less returns null, which
		// RemoveObject ignores.
		shadSize = Mathf.CeilToInt(shadSize * 0.5f);
		if (shadSize <= 0)
			return null;
		
		int centerX = Mathf.FloorToInt(position.x * meterToTexel);
		int centerZ = Mathf.FloorToInt(position.z * meterToTexel);
		
		// Integer division truncates toward zero, so -300 becomes -44; the loops below add 256 to
		// negative coordinates.
		centerX -= (centerX / shadowsTexSize) * shadowsTexSize; // modulo shadowsTexSize;
		centerZ -= (centerZ / shadowsTexSize) * shadowsTexSize; // modulo shadowsTexSize;
		
		
		
		int index;
		// origSqRadius is (shadSize/2)^2. Size 1 touches only the centre, multiplying alpha by 1 -
		// colorMult, e.g. 0.4 for 0.6; at size 2 the four neighbours lie on the rim where the
		// factor is 1.
		float sqRadius = (shadSize * shadSize);
		float origSqRadius = sqRadius * 0.25f;
		
		int calcSize = shadSize / 2;
		
		
		bool changed = false;
		for (int x = -calcSize; x <= calcSize; x++){
			int sqrX = x*x;
			for (int z = -calcSize; z <= calcSize; z++){
				int sqrZValue = sqrX + z*z;
				if (sqrZValue <= origSqRadius){
					
					int calcX = x + centerX;
					if (calcX < 0)
						calcX += shadowsTexSize;
					int calcZ = z + centerZ;
					if (calcZ < 0)
						calcZ += shadowsTexSize;
					
					
					index = calcX  + calcZ * shadowsTexSize;
					if (index >= UsedBytes.Length || index < 0){
						showError = true;
					} else {
						// The 0.001 floor keeps alpha above zero so RemoveObject can divide the
						// factor back out.
						UsedBytes[index].a *= Mathf.Clamp(1f - (1f - Mathf.Sqrt(sqrZValue / origSqRadius)) * colorMult, 0.001f,  1);
						changed = true;
					}
					
				}
			}
		}
		// Only the first pending change sets the deadline, so continuous edits cannot keep
		// postponing the upload.
		if (changed && textureUpdateTime == 0f)
			textureUpdateTime = Time.time + textureUploadDelay;
		
		return new ShadowData(centerX, centerZ, shadSize, colorMult);
	}

	/// <summary>
	/// Divides by AddObject's per-texel factors; multiplication commutes, so overlapping shadows
	/// can be removed in any order, up to float rounding.
	/// </summary>
	public void RemoveObject(ShadowData sd){
		if (sd == null)
			return;
		
		
		float sqRadius = (sd.size * sd.size);
		float origSqRadius = sqRadius * 0.25f;
		
		int calcSize = sd.size / 2;
		
		int index;
		
		bool changed = false;
		for (int x = -calcSize; x <= calcSize; x++){
			int sqrX = x*x;
			for (int z = -calcSize; z <= calcSize; z++){
				int sqrZValue = sqrX + z*z;
				if (sqrZValue <= origSqRadius){
					
					int calcX = x + sd.x;
					if (calcX < 0)
						calcX += shadowsTexSize;
					int calcZ = z + sd.z;
					if (calcZ < 0)
						calcZ += shadowsTexSize;
					
					
					index = calcX  + calcZ * shadowsTexSize;
					if (index < UsedBytes.Length && index >= 0){
						UsedBytes[index].a /= Mathf.Clamp(1f - (1f - Mathf.Sqrt(sqrZValue / origSqRadius)) * sd.mult, 0.001f, 1);
						changed = true;
					}
				}
			}
		}
		if (changed && textureUpdateTime == 0f)
			textureUpdateTime = Time.time + textureUploadDelay;
	}

	/// <summary>
	/// Halved extents rounded up; equal extents restrict cells to a disc of that radius, unequal
	/// ones use the full rectangle, and a cell is kept when its draw is at most density.
	/// </summary>
	public ShadowAnomalyData AddAnomaly(Vector3 position, int sizeX, int sizeZ, Color col, float density){
		

		sizeX = Mathf.CeilToInt(sizeX * 0.5f);
		sizeZ = Mathf.CeilToInt(sizeZ * 0.5f);

		int centerX = Mathf.FloorToInt(position.x*meterToTexel);
		int centerZ = Mathf.FloorToInt(position.z*meterToTexel);
		
		centerX -= (centerX / shadowsTexSize) * shadowsTexSize; // modulo shadowsTexSize;
		centerZ -= (centerZ / shadowsTexSize) * shadowsTexSize; // modulo shadowsTexSize;



		float sqRadius = (sizeX * sizeX);
		float colA = col.a;
		// A zero alpha becomes 0.01 so RemoveAnomaly never divides by zero; col.a is zeroed so the
		// addition below changes only RGB.
		if (colA == 0)
			colA = 0.01f;
		col.a = 0f;

		int index;


		// The current seed is stored so RemoveAnomaly can rebuild the same System.Random sequence.
		int seed = UnityEngine.Random.seed;
		System.Random rnd = new System.Random(seed);
		bool changed = false;

		for (int i = -sizeX; i <= sizeX; i++){
			int sqrX = i * i;
			for (int j = -sizeZ; j <= sizeZ; j++){
				// A value is drawn for every cell, chosen or not, so both methods consume the
				// sequence in step.
				var findex = rnd.NextDouble();
				var add = (sizeX != sizeZ || sqrX + j * j <= sqRadius);
				if (findex <= density && add){

					int calcX = i + centerX;
					if (calcX < 0)
						calcX += shadowsTexSize;
					int calcZ = j + centerZ;
					if (calcZ < 0)
						calcZ += shadowsTexSize;

					index = calcX  + calcZ * shadowsTexSize;
					if (index >= UsedBytes.Length)
						continue;

					var toDraw = UsedBytes[index];
					toDraw = toDraw + col;
					toDraw.a *= colA;
					UsedBytes[index] = toDraw;
					changed = true;
				}
			}
		}
		
		col.a = colA;
		if (changed && textureUpdateTime == 0f)
			textureUpdateTime = Time.time + textureUploadDelay;
		
		return new ShadowAnomalyData(centerX, centerZ, sizeX, col, seed, sizeZ, density);
	}
	
	
	/// <summary>
	/// Replays the stored seed over the same loops to revisit the cells AddAnomaly changed,
	/// subtracting the colour and dividing alpha by the stored factor.
	/// </summary>
	public void RemoveAnomaly(ShadowAnomalyData sd){
		if (sd == null)
			return;
		
		int sizeX = sd.size;
		int sizeZ = sd.size2;
		float sqRadius = (sizeX * sizeX);

		float colA = sd.col.a;
		
		Color col = sd.col;
		col.a = 0f;
		
		int index;
		
		
		int seed = sd.seed;
		System.Random rnd = new System.Random(seed);
		bool changed = false;
		for (int i = -sizeX; i <= sizeX; i++){
			int sqrX = i * i;
			for (int j = -sizeZ; j <= sizeZ; j++){
				var findex = rnd.NextDouble();
				var add = (sizeX != sizeZ || sqrX + j * j <= sqRadius);
				if (findex <= sd.density && add){
					
					int calcX = i + sd.x;
					if (calcX < 0)
						calcX += shadowsTexSize;
					int calcZ = j + sd.z;
					if (calcZ < 0)
						calcZ += shadowsTexSize;
					
					index = calcX  + calcZ * shadowsTexSize;
					if (index >= UsedBytes.Length)
						continue;
					var toDraw = UsedBytes[index];
					col.a = 0;
					toDraw = toDraw - col;
					toDraw.a /= colA;
					UsedBytes[index] = toDraw;
					changed = true;
					
				}
			}
		}

		if (changed && textureUpdateTime == 0f)
			textureUpdateTime = Time.time + textureUploadDelay;
		
	}
	
	/// <summary>
	/// Uploads the whole array once the deadline passes; a disabled component never runs this.
	/// </summary>
	private void LateUpdate(){
		if (textureUpdateTime != 0f && Time.time >= textureUpdateTime){
			shadowsTex.SetPixels(UsedBytes); // Upload to the GPU
			shadowsTex.Apply();
			textureUpdateTime = 0f;
		}
	}
}
