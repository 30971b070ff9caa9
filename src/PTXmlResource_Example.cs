using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine;

/*
 	Example of a Resource file.
	
	To test out the system:
	
	1) Create a class that derives from PTXmlResource (see below)
	
	2) In the script that you want to load and save that class, add
	
	   public PTXmlResourceContainer Res;
	
	3) Call Start() to load the class. 
	   (Its okay if it's missing, code-wise gets a new file instance)
	
	4) Call Load() in the OnGUI() to load that class.
	    
	5) Call Save() to save the class out to a file,
	   then call Refresh in the Project Hierarchy to view the file.
	   
	6) 	In the Load() call, the paramater is the location of the serialized xml file
		relative to the main sources\Resources folder.  Note that the extension
		must be .txt, otherwise it will be illegal as it won't get compiled by Unity.

    And that's that!  Generic handling of serialized objects and you don't have to
      handle parsing per data type.  
	
*/

public class PTXmlResource_Example : PTXmlResource
{
	/// <summary>
	/// Private fields are not serialized; only the public properties below are.
	/// </summary>
	private int m_integer;
	private string m_string;
	private float m_float;
	private bool m_bool;
	
	private ExampleClass m_exampleClass;
	
	private List<float> m_listOfFloats;
	private List<ExampleClass> m_listOfExampleClasses;
 
	public PTXmlResource_Example() 
	{}

	/// <summary>
	/// This value becomes the Type attribute that ReadXml passes to Type.GetType, so it must name a
	/// type that resolves. XmlSerializer only writes properties that have both get and set, which
	/// is why the setter exists and ignores what is read.
	/// </summary>
	[XmlAttribute("Type")]
	public string	Type 
	{ 
		get 
		{
			return "PTXmlResource_Example";
		}
		set
		{
			//Shouldn't ever actually call a set... just does this to be compatible with the get/set C# hack
		}
	}

	//Making this a public element makes it serialize/deserialize in the .txt file
	public int TestInteger
	{
		get 
		{
			return this.m_integer;
		}
		set 
		{
			this.m_integer = value;
		}
	}
	
	//Making this a public element makes it serialize/deserialize in the .txt file
	public string TestString
	{
		get 
		{
			return this.m_string;
		}
		set 
		{
			this.m_string = value;
		}
	}
	
	//Making this a public element makes it serialize/deserialize in the .txt file
	public float TestFloat
	{
		get 
		{
			return this.m_float;
		}
		set 
		{
			this.m_float = value;
		}
	}
	
	//To have the something not serialize with no error, make sure to add this attribute: [XmlIgnore]
	[XmlIgnore]
	public bool TestBool
	{
		get 
		{
			return this.m_bool;
		}
		set 
		{
			this.m_bool = value;
		}
	}
	
	//Making this a public element makes it serialize/deserialize in the .txt file
	public ExampleClass TestExampleClass
	{
		get 
		{
			return this.m_exampleClass;
		}
		set 
		{
			this.m_exampleClass = value;
		}
	}
	
	//Making this a public element makes it serialize/deserialize in the .txt file
	public List<float> TestListOfFloats
	{
		get 
		{
			return this.m_listOfFloats;
		}
		set 
		{
			this.m_listOfFloats = value;
		}
	}
	
	//Making this a public element makes it serialize/deserialize in the .txt file
	public List<ExampleClass> TestListOfExampleClasses
	{
		get 
		{
			return this.m_listOfExampleClasses;
		}
		set 
		{
			this.m_listOfExampleClasses = value;
		}
	}
	
	/// <summary>
	/// XmlSerializer needs a public parameterless constructor and public read/write properties, as
	/// shown here.
	/// </summary>
	public class ExampleClass
	{
		private int m_integer;
		private string m_string;
		private float m_float;
		private bool m_bool;
		
		public ExampleClass()
		{}
		
		//Making this a public element makes it serialize/deserialize in the .txt file
		public int ExampleClassInteger
		{
			get 
			{
				return this.m_integer;
			}
			set 
			{
				this.m_integer = value;
			}
		}

		//Making this a public element makes it serialize/deserialize in the .txt file
		public string ExampleClassString
		{
			get 
			{
				return this.m_string;
			}
			set 
			{
				this.m_string = value;
			}
		}
		
		//Making this a public element makes it serialize/deserialize in the .txt file
		public float ExampleClassFloat
		{
			get 
			{
				return this.m_float;
			}
			set 
			{
				this.m_float = value;
			}
		}
		
		//Making this a public element makes it serialize/deserialize in the .txt file
		public bool ExampleClassBool
		{
			get 
			{
				return this.m_bool;
			}
			set 
			{
				this.m_bool = value;
			}
		}
	}
}
