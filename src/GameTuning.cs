/*
 * Holds a fixed-capacity table of tunable numeric values and draws them with Unity's
 * immediate-mode GUI as rows of name, slider and current value with its origin in parentheses.
 * Variables are added in order and read back by index, so the order of AddVariable calls defines
 * each index. DrawGUI must run from OnGUI each frame; slider changes are written straight into the
 * stored TuningVariable objects, which GetValue then returns.
 */
using UnityEngine;

public class TuningVariable
{
	public enum VAR_TYPE
	{
		VT_INT,
		VT_FLOAT,
	};

	public TuningVariable(string _sName, float _fOrigin, float _fValue, float _fMin, float _fMax, VAR_TYPE _type, bool _bGroup)
	{
		sName	= _sName;
		fOrigin = _fOrigin;
		fValue	= _fValue;
		fMin	= _fMin;
		fMax	= _fMax;
		type	= _type;
		bGroup	= _bGroup;
	}

	/// <summary>
	/// A group variable shares one row with the variable stored right after it, each getting half
	/// the slider width.
	/// </summary>
	public string	sName	= string.Empty;
	public VAR_TYPE type	= VAR_TYPE.VT_FLOAT;
	/// <summary>
	/// Reference value shown in parentheses next to the live value; the GUI never changes it.
	/// </summary>
	public float	fOrigin = 0;
	public float	fValue	= 0;
	public float	fMin	= 0;
	public float	fMax	= 0;
	public bool		bGroup	= false;
}

public class GameTuning
{
	private TuningVariable[] m_variables			= null;
	private int				m_nMaxVariableCount		= 0;
	private int				m_nVariableCount		= 0;

	static float MIN_SIZE_BETWEEN_LINE		= 30.0f;
	static float MIN_SIZE_BETWEEN_ELEMENTS	= 5.0f;

	public GameTuning(int nMaxVariableCount)
	{
		// A capacity of zero or less leaves the array null, so adds are ignored and reads return
		// 0.
		if( nMaxVariableCount > 0 )
		{
			m_nMaxVariableCount = nMaxVariableCount;
			m_variables			= new TuningVariable[ nMaxVariableCount ];
			m_nVariableCount	= 0;
		}
	}

	public void Destroy()
	{
		m_variables	= null;
	}
	
	public void AddVariable( TuningVariable tv )
	{
		if( m_variables != null && 
			m_nVariableCount < m_nMaxVariableCount )
		{
			// Adds past capacity are silently dropped.
			m_variables[ m_nVariableCount++ ] = tv;
		}
	}
	
	public void AddVariable( string sName, float fOrigin, float fValue, float fMin, float fMax, TuningVariable.VAR_TYPE type, bool bGroup )
	{
		AddVariable( new TuningVariable( sName, fOrigin, fValue, fMin, fMax, type, bGroup ) );
	}

	public float GetValue( int nVariableIdx )
	{
		if( m_variables != null && 
			nVariableIdx >= 0 && nVariableIdx < m_nVariableCount )
		{
			return m_variables[ nVariableIdx ].fValue;
		}
		return 0;
	}

	public void SetValue( int nVariableIdx, float fOrigin, float fValue )
	{
		if( m_variables != null && 
			nVariableIdx >= 0 && nVariableIdx < m_nVariableCount )
		{
			m_variables[ nVariableIdx ].fOrigin	= fOrigin;
			m_variables[ nVariableIdx ].fValue	= fValue;
		}
	}
	
	public int GetValueInt( int nVariableIdx )
	{
		if( m_variables != null && 
			nVariableIdx >= 0 && nVariableIdx < m_nVariableCount )
		{
			// Floors toward negative infinity: 2.7 gives 2, -0.5 gives -1.
			return Mathf.FloorToInt( m_variables[ nVariableIdx ].fValue );
		}
		return 0;
	}
	
	public void DrawGUI( float fStartX, float fStartY, float fWidth, float fHeight )
	{
		// Background box grows the area by 5 pixels on every side.
		Rect rcControl = new Rect( fStartX - MIN_SIZE_BETWEEN_ELEMENTS, fStartY - MIN_SIZE_BETWEEN_ELEMENTS, fWidth + ( 2 * MIN_SIZE_BETWEEN_ELEMENTS ), fHeight + ( 2 * MIN_SIZE_BETWEEN_ELEMENTS ) );
		GUI.Box( rcControl, "", GUI.skin.textArea );

		// Compute line count
		int nVariableCount = m_nVariableCount;
		int nLinesPerScreen = nVariableCount;
		int nLineStart		= 0;

		for( int i = 0; i < nVariableCount; ++i ) 
		{
			if( m_variables[ i ].bGroup == true )
			{
				// Each group flag merges two variables into one row, so 6 variables with 2 groups
				// need 4 rows.
				nLinesPerScreen--;
			}
		}


		// Compute for only one Column
		float fNameWidth	= fWidth * 0.35f;
		float fSliderWidth	= fWidth * 0.35f;
		float fValueWidth	= fWidth * 0.30f;

		// Compute elements height
		float fLineHeight	= fHeight / nLinesPerScreen;

		// Ensure min lineheight
		if ( fLineHeight < MIN_SIZE_BETWEEN_LINE )
		{
			fLineHeight			= MIN_SIZE_BETWEEN_LINE;
			// Rows are kept at least 30 pixels tall; with height 100 only 3 rows fit and later
			// variables are not drawn.
			nLinesPerScreen		= Mathf.FloorToInt(fHeight / MIN_SIZE_BETWEEN_LINE);
		}

		// Compute element y start
		float	fControlY	= ( MIN_SIZE_BETWEEN_LINE - 18 ) * 0.5f ;

		// Draw Line
		int nVarIdx = nLineStart;
		for( int i = 0; i < nLinesPerScreen; ++i ) 
		{
			// Index advances per variable, not per row, since a group row consumes two.
			TuningVariable var = m_variables[ nVarIdx++ ];

			// Draw Name
			if (var.bGroup)
			{
				// A group row is drawn only when a partner variable exists after it.
				if (i + nLineStart + 1 < nVariableCount)
				{
					// Recuperer la var suivante
					TuningVariable var2 = m_variables[ nVarIdx++ ];
					
					rcControl.x = fStartX;
					// Rows are placed at the fixed 30-pixel spacing, not at fLineHeight.
					rcControl.y = fStartY + i * MIN_SIZE_BETWEEN_LINE;
					rcControl.width = fNameWidth - MIN_SIZE_BETWEEN_ELEMENTS;
					rcControl.height = MIN_SIZE_BETWEEN_LINE - MIN_SIZE_BETWEEN_ELEMENTS;
					
					GUI.Box( rcControl, var.sName + " - " + var2.sName + " : " );
					
					// Draw Slider
					fSliderWidth *= 0.5f;
					
					rcControl.x		+= fNameWidth;
					// fControlY is (30 - 18) * 0.5 = 6, moving the slider down to centre it in the
					// row.
					rcControl.y		+= fControlY;
					rcControl.width	= fSliderWidth - MIN_SIZE_BETWEEN_ELEMENTS;
					var.fValue		= GUI.HorizontalSlider( rcControl, var.fValue, var.fMin, var.fMax	);
					if( var.type == TuningVariable.VAR_TYPE.VT_INT )
					{
						// Integer variables snap down to whole numbers as the slider moves.
						var.fValue	= Mathf.Floor( var.fValue );
					}
					
					rcControl.x += fSliderWidth;
					var2.fValue	= GUI.HorizontalSlider( rcControl, var2.fValue, var2.fMin, var2.fMax	);
					if( var2.type == TuningVariable.VAR_TYPE.VT_INT )
					{
						var2.fValue	= Mathf.Floor( var2.fValue );
					}
					
					// Draw Value
					rcControl.x 	+= fSliderWidth;
					// Undoes the slider's vertical offset so the value box aligns with the name
					// box.
					rcControl.y		-= fControlY;
					rcControl.width	= fValueWidth;
					// F2 shows two decimals for floats; integers use the default format.
					string sFormat1		= var.type  == TuningVariable.VAR_TYPE.VT_INT ? string.Empty : "F2";
					string sFormat2		= var2.type == TuningVariable.VAR_TYPE.VT_INT ? string.Empty : "F2";
					string sText		= var.fValue.ToString( sFormat1 ) + " - " + var2.fValue.ToString( sFormat2 );
					sText += " ( " + var.fOrigin.ToString( sFormat1 ) + " - " + var2.fOrigin.ToString( sFormat2 ) + " )" ;
					GUI.Box( rcControl, sText );					

					// Restores the full slider width for the following rows.
					fSliderWidth *= 2;
				}
			}
			else
			{
				rcControl.x = fStartX;
				rcControl.y = fStartY + i * MIN_SIZE_BETWEEN_LINE;
				rcControl.width = fNameWidth - MIN_SIZE_BETWEEN_ELEMENTS;
				rcControl.height = MIN_SIZE_BETWEEN_LINE - MIN_SIZE_BETWEEN_ELEMENTS;
				
				GUI.Box( rcControl, var.sName + " : " );

				// Draw Slider
				rcControl.x		+= fNameWidth;
				rcControl.y		+= fControlY;
				rcControl.width	= fSliderWidth - MIN_SIZE_BETWEEN_ELEMENTS;
				var.fValue		= GUI.HorizontalSlider( rcControl, var.fValue, var.fMin, var.fMax	);
				if( var.type == TuningVariable.VAR_TYPE.VT_INT )
				{
					var.fValue	= Mathf.Floor( var.fValue );
				}
				
				// Draw Value
				rcControl.x += fSliderWidth;
				rcControl.y	-= fControlY;
				rcControl.width	= fValueWidth;
				string sFormat	= var.type == TuningVariable.VAR_TYPE.VT_INT ? string.Empty : "F2";
				string sText	= var.fValue.ToString( sFormat );
				sText += " ( " + var.fOrigin.ToString( sFormat ) + " )" ;
				GUI.Box( rcControl, sText );
			}
		}
	}
}
