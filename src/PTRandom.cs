/*
 * Seedable pseudo-random generator. Each step multiplies the 32-bit state by a constant, modulo a
 * number just under 2^32, and a zero state stays zero. The Range methods map outputs into float or
 * int intervals.
 */
using UnityEngine;

public class PTRandom 
{	
	//-------------------------
	protected uint m_uCurrent = (uint)12345678;

	//-------------------------
	public PTRandom( uint uSeed, bool bDCSeed = false )
	{
		if(bDCSeed == false)
		{
			Seed(uSeed);
		}
		else
		{
		    // Splits the seed into decimal digit groups. For example, 12345678 gives d=12, c=34
		    // and v=5678, so the state becomes 14180152. Large seeds wrap modulo 2^32.
		    uint d = ( uSeed / 1000000 ) ;
		    uint c = ( ( uSeed / 10000 ) % 100 ) ;
		    uint v = ( uSeed % 10000) ;
		    m_uCurrent = d * 1020304 + c * 56789 + v;			
			
			MakeMoreRandom();
		}
	}
	//-------------------------
	public uint Next()
	{		
		m_uCurrent = (uint)( ( m_uCurrent * (ulong)279470273 % (ulong)4294967291 ) );
		
		return m_uCurrent;
	}
	//-------------------------
	public void Seed(uint uSeed)
	{
		m_uCurrent = uSeed;
	}
	//-------------------------
	public void MakeMoreRandom()
	{
		for(int i=0; i < 10; i++)
		{
			int iNextCount = Range(0, 10);
			
			for(int iNext = 0; iNext < iNextCount; iNext++)
			{
				Next();
			}
			
			uint uCombined = (Next()^Next());
			
			Seed( uCombined );			
		}
	}
	//-------------------------
	public float Range(float fMin, float fMax)
	{
		uint u = Next();    
		
		double d = u;
  		d /= 4294967295.0 ;

		return Mathf.Lerp(fMin, fMax, (float)d);					
	}
	//-------------------------
	public int Range(int iMin, int iMax)
	{		
		uint u = Next();    
		
		int diff = iMax - iMin;
	
		// prevent divide by zero error
		if (diff == 0) return iMin;
		
		// Small spans take the high 16 bits. iMax is exclusive, so Range(0, 10) yields 0 to 9.
		if (diff <= 256)
			u >>= 16;
		
	    int i = iMin + (int) (u % diff ) ;		
		
		return i;
	}
}
