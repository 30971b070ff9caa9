/*
 * Turns a stat modifier string read from XML into an operation and a number, then applies it to a
 * stat value. A leading '+', '-', '*' or 'x' selects add, subtract or multiply on the rest of the
 * text. Any other string is parsed whole as a replacement value, with invariant culture so '.' is
 * the decimal point.
 */
using System;
using System.Xml;
using System.Globalization;

public class ItemDatabaseStatModifier
{
    private enum ModifierOp
    {
        Replace,
        Add,
        Sub,
        Mul
    };

    private ModifierOp		m_eOp;
	private float			m_value;

	public ItemDatabaseStatModifier(string strMod)
	{
        m_eOp = ModifierOp.Replace;

        if (strMod[0] == '+')
        {
            m_eOp = ModifierOp.Add;
        }

        // A leading '-' means subtract, so "-5" takes 5 off the stat rather than replacing it with
        // -5.
        if (strMod[0] == '-')
        {
            m_eOp = ModifierOp.Sub;
        }

        if (strMod[0] == '*' || strMod[0] == 'x')
        {
            m_eOp = ModifierOp.Mul;
        }

        if (m_eOp == ModifierOp.Replace)
        {
            m_value = System.Convert.ToSingle(strMod, CultureInfo.InvariantCulture);
        }
        else
        {
            m_value = System.Convert.ToSingle(strMod.Substring(1), CultureInfo.InvariantCulture);
        }
	}

    public static ItemDatabaseStatModifier CreateFromXml(XmlElement elt, string attrib)
    {
        string strVal = XmlUtil.GetString(elt, attrib, string.Empty);
        if (strVal == string.Empty)
        {
            // An empty or absent attribute yields null, so the constructor never indexes an empty
            // string from here.
            return null;
        }
        return new ItemDatabaseStatModifier(strVal);
    }

	public float Modify(float fStat)
	{
        // With m_value 1.5 and a stat of 10: Add gives 11.5, Mul gives 15 and Replace gives 1.5.
        switch( m_eOp )
        {
            case ModifierOp.Add:
                    fStat += m_value;
                break;
            case ModifierOp.Sub:
                    fStat -= m_value;
                break;
            case ModifierOp.Mul:
                fStat *= m_value;
                break;
            default:
                    fStat = m_value;
                break;
        }

        return fStat;
	}
};
