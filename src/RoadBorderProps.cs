using UnityEngine;
public class RoadBorderProps : MonoBehaviour {

	//------------------------------------------------------------------------
	// get access
	
	private GameObject[] m_propsArray;
	
	private int	m_nPropsCount = 0;

	private int[] m_nFirstIndexArray;
	private int[] m_nLastIndexArray;
	private int[] m_nPropIndiceArray;

	private int[] m_nInstanceCountArray;
	
	private Vector3 m_v3HidedPos = new Vector3(0.0f, -1000.0f, 0.0f); // hide to the down
	
	//------------------------------------------------------------------------
	// static
	
	private static FF_ObjectPool[] s_propsPoolArray = null;


	private int m_nTypeCount = 0;
	private int m_nInvDensity = 1;
	
	//------------------------------------------------------------------------
	// static method
	
	public static void InitPool(int nCount)
	{
		AssetHolder assetHolder = GameSingleton.Instance.assetHolder;
		
		GameObject propsPoolParent = new GameObject ("PropsPool");
		int valueCount = (int)Props.Count;
		
		
		s_propsPoolArray = new FF_ObjectPool[valueCount];
		for (int i = 0; i < valueCount; ++i) 
		{
			s_propsPoolArray[i] = new FF_ObjectPool();
			s_propsPoolArray[i].Init( assetHolder.GetBorder_Props( i ), nCount, propsPoolParent.transform);
		}
	}
	
	// needs to be called after InitPool has been called and some objects have been instanciated
	public static void PatchPools()
	{
		GameObject[] instanceArray = null;
		
		// check all the instances of all the pools
		int poolCount = s_propsPoolArray.Length;
		for (int i = 0; i < poolCount; ++i)
		{
			FF_ObjectPool pool = s_propsPoolArray[i];
			instanceArray = pool.CopyUsedInstanceArray();
			
			if (instanceArray != null && instanceArray.Length > 0)
			{
				// caching because it's using Find
				
				Shader shaderiPhone	= Shader.Find("iPhone/Diffuse");
				Shader shaderMobile	= Shader.Find("Mobile/Diffuse");
				
				// Tree Soft Occlusion Leaves, used for leaves and transparent materials
				Shader shaderTree	= Shader.Find("Nature/Tree Soft Occlusion Leaves");
				// Tree Soft Occlusion Bark
				Shader shaderTreeBark = Shader.Find("Nature/Tree Soft Occlusion Bark");
				
				// Diffuse, Specular
				Shader shaderStandard	= Shader.Find("Diffuse");
				Shader shaderSpecular	= Shader.Find("Specular");

				// transparent
				Shader shaderTransTree	= Shader.Find("Transparent/Diffuse");

				

				foreach(GameObject instance in instanceArray)
				{
					MaterialModifier.ReplaceMaterialShader(instance.transform, shaderTree, shaderTransTree);
					MaterialModifier.ReplaceMaterialShader(instance.transform, shaderTreeBark, shaderiPhone);
					
					MaterialModifier.ReplaceMaterialShader(instance.transform, shaderStandard, shaderiPhone);
					MaterialModifier.ReplaceMaterialShader(instance.transform, shaderSpecular, shaderiPhone);
					
					MaterialModifier.OptimiseMaterialShader(instance.transform, shaderiPhone, shaderMobile, Color.white);
				}
			}
			instanceArray = null;
		}
	}
	
	public static void DestroyPool()
	{
		if (s_propsPoolArray != null)
		{
			foreach (FF_ObjectPool pool in s_propsPoolArray)
			{
				pool.Destroy();
			}
			s_propsPoolArray = null;
		}
	}
	
	public static FF_ObjectPool GetPool(Props type)
	{
		int index = (int)type;
		if (s_propsPoolArray != null && index < s_propsPoolArray.Length)
		{
			return s_propsPoolArray[index];
		}
		return null;
	}
	
	public static void PoolObject(GameObject instance)
	{
		if (s_propsPoolArray != null) 
		{
			int poolCount = s_propsPoolArray.Length;
			for (int i = 0; i < poolCount; ++i)
			{
				if (s_propsPoolArray[i].GetPrefab().name == instance.name)
				{
					s_propsPoolArray[i].PoolObject(instance);
				}
			}
		}
		
	}

	// N objects are instanciated, from data
	public void CreatePropsObjects( TreeRoadData data ) {

		if (data == null || GameContext.NO_PROPS)
		{
			return;
		}
		
		if (GameContext.MOBILE_VERSION) 
		{
			if (GameContext.LOW_PLATFORM) {
				m_nInvDensity = 8;
			} else if (GameContext.IPAD3_PLATFORM) {
				m_nInvDensity = 4;
			} else {
				m_nInvDensity = 2;
			}
		}
		
		
		
		m_nPropIndiceArray = new int[(int)Props.Count];
		
		m_nTypeCount = data.m_treeTypeDataArray.Length;
		
		m_nFirstIndexArray = new int[m_nTypeCount];
		m_nLastIndexArray = new int[m_nTypeCount];
		
		m_nInstanceCountArray = new int[m_nTypeCount];
		
		int currentCount = 0;
		
		// For each prop type, count needed items
		for (int i = 0; i < m_nTypeCount; ++i) {
			
			int nMax = data.m_treeTypeDataArray[i].nMaxBySegment / m_nInvDensity;
			int type = (int)(data.m_treeTypeDataArray[i].type);
			
			m_nFirstIndexArray[i] = currentCount;
			currentCount += nMax;
			m_nLastIndexArray[i] = currentCount - 1;
			
			m_nPropsCount += nMax;
			
			m_nPropIndiceArray[type] = i;
		}
		
		
		m_propsArray = new GameObject [ m_nPropsCount ];
		
		FF_ObjectPool pool = null;
		GameObject propInstance = null;
		int typeIndex = 0;
		// Create Instances from pool
		for (int i = 0; i < m_nPropsCount; ++i) {

			while (m_nLastIndexArray[typeIndex] < m_nFirstIndexArray[typeIndex]) {
				typeIndex++;
			}

			if (i == m_nFirstIndexArray[typeIndex]) {
				Props type = data.m_treeTypeDataArray[typeIndex].type;
				pool = GetPool(type);
				if (pool ==  null) {
					Debug.LogError("No pool for " + type);
				}
			}
			
			if (i == m_nLastIndexArray[typeIndex]) {
				typeIndex++;
			}
			
			propInstance = pool != null ? pool.GetInstance() : null;
			
			if (propInstance == null)
			{
				continue;
			}
			
			propInstance.transform.position = m_v3HidedPos;
			propInstance.transform.parent = transform;
			
			Animation instanceAnimation = propInstance.GetComponent<Animation>();
			// do not use animation system if there is one (more control on the materials)
			if (instanceAnimation != null)
			{
				Destroy(instanceAnimation);
			}
			propInstance.renderer.enabled = false;	
			
			m_propsArray[i] = propInstance;
		}
	}
	
	//------------------------------------------------------------------------
	
	public void UpdatePropsPosition( TreeSegmentData data ) 
	{
		if (m_propsArray == null || data == null)
		{
			return;
		}
		
		int propDataCount = data.treeDataArray.Length / m_nInvDensity;
		
		for (int i = 0; i < m_nTypeCount; ++i) {
			m_nInstanceCountArray[i] = m_nFirstIndexArray[i];
		}
		
		
		TreeData treeData = null;
		int typeIndex = 0;
		
		// For each prop, get it's data and transforms
		// while increasing instance counter to use next instance
		for (int i = 0; i < propDataCount; ++i) {

			treeData = data.treeDataArray[i * m_nInvDensity];
			
			typeIndex = m_nPropIndiceArray[(int)(treeData.type)];
			
			GameObject propInstance = m_propsArray[m_nInstanceCountArray[typeIndex]++];
			
			if (propInstance != null) {
				propInstance.transform.position = treeData.position;
				propInstance.transform.rotation = treeData.rotation;
				propInstance.transform.localScale = treeData.scale;
				
				propInstance.renderer.enabled = true;
			}
		}

		// Remaining items are not visible, disable the renderer
		for (int type = 0; type < m_nTypeCount; ++type) {

			for (int j = m_nInstanceCountArray[type]; j <= m_nLastIndexArray[type]; ++j) {

				GameObject propInstance = m_propsArray[j];
				
				if (propInstance != null) {
					propInstance.renderer.enabled = false;
				}
			}
		}
	}




	
	// Gameplay version, creates Instances of any props
	public void CreatePropsObjects(int nPropsCount) {

		if (GameContext.NO_PROPS) {
			return;
		}

		m_nPropsCount = nPropsCount;
		
		m_propsArray = new GameObject [m_nPropsCount];

		// count items needed
		GameSingleton gameSingleton = GameSingleton.Instance;

		Props[] indices = gameSingleton.config.GetPropIndices( gameSingleton.gameState.environment );
		
		GameObject propInstance = null;
		int iRandomValue = 0;
		FF_ObjectPool pool = null;
		for (int i = 0; i < m_nPropsCount; ++i) {

			iRandomValue = (int) (indices[ Random.Range(0, indices.Length) ]);

			pool = GetPool((Props)Mathf.Min(iRandomValue, 10));
			if (pool == null) {
				continue;
			}

			propInstance = pool.GetInstance();
			
			if (propInstance == null)
			{
				continue;
			}
			
			propInstance.transform.position = m_v3HidedPos;
			propInstance.transform.parent = transform;
			
			Animation instanceAnimation = propInstance.GetComponent<Animation>();
			// do not use animation system if there is one (more control on the materials)
			if (instanceAnimation != null)
			{
				Destroy(instanceAnimation);
			}
			
			m_propsArray[i] = propInstance;
		}
	}
	
	//------------------------------------------------------------------------
	
	// Gameplay version
	public void UpdatePropsPosition( RoadBorder associatedRoadBorder, bool bVisible, float fDensity, bool bIsPreviousTunnel, bool bIsNextTunnel)
	{
	    if(m_propsArray == null  || m_propsArray.Length == 0 || m_propsArray[0] == null)
        {
            return;
        }
		
		if (associatedRoadBorder != null)
		{
			transform.parent = associatedRoadBorder.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;

			int nPlaced = 0;

			lwRndArray rnd = null;

			Vector3[] vertices = associatedRoadBorder.m_vertices;
			if (vertices != null) {
				
				int nSegmentLength = vertices.Length / 3;

				if (fDensity > 1.0f || fDensity < 0.0f ) {

				
					Debug.LogWarning("Warning !!! fDensity = " + fDensity + " in " + associatedRoadBorder.name);

					fDensity = Mathf.Clamp01(fDensity);
				}
				
				// set active only the right number of props
				nPlaced = bVisible ? Mathf.RoundToInt(fDensity * m_nPropsCount) : 0;
				
				// should not end up around a tunnel
				//need to take width into account
				// tunnel is 38m wide, border 300m with 133 subdiv => 2 segments is more or less 38m
				
				// because of the offset, can get out of the border bounds
				
				
				// only order for the index, because all indices are considered equally probable
				// ensures no repetition
				rnd = new lwRndArray((uint)nSegmentLength);

				int nIndex;
				
				int nLowerBound = bIsPreviousTunnel ? 8 : 2;
				int nUpperBound =  bIsNextTunnel ? nSegmentLength - 8 : nSegmentLength - 2;
				
				
				Vector3 v3P0;
				Vector3 v3P1;
				
				int i = 0;

				for (; i < nPlaced; ++i)  {
					
					if (m_propsArray[i] == null) {
						continue;
					}
					
					nIndex = ChooseIndexForProps(rnd, nLowerBound, nUpperBound);
					
					v3P0 = vertices[3 * nIndex  ];
					v3P1 = vertices[3 * nIndex +1];
					
					// choose position randomly between Pi, Pi+1
					
					m_propsArray[i].transform.localPosition = Vector3.Lerp(v3P0, v3P1, Random.Range(0.05f, 0.2f));
					
					// stack in height, different orientation
					m_propsArray[i].transform.localEulerAngles = new Vector3(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
					
					// different scale
					
					m_propsArray[i].transform.localScale = new Vector3(Random.Range(1.2f, 1.8f), Random.Range(1.5f, 2.0f), Random.Range(1.2f, 1.8f));
					
					m_propsArray[i].renderer.enabled = true;
				}
				
				// desactivate remaining items
				
				for (; i < m_nPropsCount; ++i) {
					if (m_propsArray[i] == null) {
						continue;
					}
					m_propsArray[i].transform.localPosition = m_v3HidedPos;
					m_propsArray[i].renderer.enabled = false;
				}
				
			}
		}
		
	}	
	
	
	private int ChooseIndexForProps(lwRndArray rnd, int nMin, int nMax)
	{
		int nIndex = (int)rnd.ChooseValue();
		
		while (nIndex < nMin ||  nIndex > nMax)
		{
			nIndex = (int)rnd.ChooseValue();
		}
		
		return nIndex;
	}
	
}
