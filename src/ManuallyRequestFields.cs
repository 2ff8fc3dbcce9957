/*
 * Loads field definitions from an XML file into a collection of ManuallyRequestField objects,
 * which callers can look up by position or by name without regard to case. Each
 * ManuallyRequestFields constructor sets the collection's language first and then calls
 * ReadFromFile, which hands that language to every field it creates. A field's DisplayValue
 * returns its explicit display name if one is set; otherwise it looks up text for its LanguageID
 * in that language.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;

	public class ManuallyRequestField
	{
		private string sName;
		private string sDisplayName;
		private string sDefaultValue;
		private int iLanguageID;
		private bool bIsRequired;
		
		/// <summary>
		/// Held per field instance, so the Language setter changes it for this field only.
		/// </summary>
		private string sLanguage;

		public ManuallyRequestField()
		{
			sName = "";
			sDisplayName = "";
			sDefaultValue = "";
			iLanguageID = 0;
			bIsRequired = false;

			if(sLanguage == null)
			{
				sLanguage = "";
	    }
	  } 

		public ManuallyRequestField(string language) 
		{
			sName = "";
			sDisplayName = "";
			sDefaultValue = "";
			iLanguageID = 0;
			bIsRequired = false;
			
			// The language passed in is used for this field.
			if(sLanguage == null || sLanguage=="")
			{
				// A null argument is stored as null, and DisplayValue then passes that null on to
				// the text lookup.
				sLanguage = language;
	    }
	  }

	  public string Name
	  {
	    get {return sName;}
	    set {sName = value;}
	  }
	  
		public string DisplayName
	  {
	    get {return sDisplayName;}
	    set {sDisplayName = value;}
	  }
	  
	  public string DefaultValue
	  {
	    get {return sDefaultValue;}
	    set {sDefaultValue = value;}
	  }
	  
		public string Language
	  {
	    get {return sLanguage;}
	    set{sLanguage = value;}
	  }

	  public int LanguageID
	  {
	    get {return iLanguageID;}
	    set {iLanguageID = value;}
	  }

		public bool IsRequired
	  {
	    get {return bIsRequired;}
	    set {bIsRequired = value;}
	  }


	  public string DisplayValue
	  {
	    get 
	    {
		    if(sDisplayName!="")
		    {
		      return sDisplayName;
		    }
		    else
		    if(LanguageID>0) 
		    {
		  	  if(LanguageID==38) // Nicht heirarchisches Dokument gibts nicht bezüglich cascade
		  	  { 
		    	  // Reading DisplayValue changes LanguageID on the field itself, so after the
		    	  // first read LanguageID reports 481 instead of 38.
		    	  LanguageID = 481; // Nicht heirarchisches Dokument
		  	  }
        	    return MKLanguageCollection.LanguageCollection.getTextForID(sLanguage, LanguageID);
		    }
		    else
		    {
		      // A LanguageID of 0 or less, for example when the XML value failed to parse, gives
		      // an empty string.
		      return "";
		    }
	    }
	  }
	}


	public class ManuallyRequestFields : CollectionBase
	{
		private string sLanguage;

		public ManuallyRequestFields(string filename) 
		{
			sLanguage = "";
			ReadFromFile(filename);
	  }

		public ManuallyRequestFields(string filename, string language) 
		{
			sLanguage = language;
			ReadFromFile(filename);
	  }

		public string Language
	  {
	    get {return sLanguage;}
	    set{sLanguage = value;}
	  }

	  public ManuallyRequestField GetByName (string name)
	  {
	    for(int i=0;i<this.Count;i++)
	    {
	      // Both sides are lowercased, so "Serial" finds "serial". The first match wins, and a
	      // null name throws.
	      if(Get(i).Name.ToLower() == name.ToLower())
	      {
	        return this.List[i] as ManuallyRequestField;
	      }
	    }
	    return null;
	  }
	  
	  public ManuallyRequestField Get(int index)
	  {
	    // An index at or past Count returns null instead of throwing.
	    if(index< Count)
	    {
	      return this.List[index] as ManuallyRequestField;
	    }
	    else
	    {
	      return null;
	    }
	  }
		
	  public void ReadFromFile(string filename)
	  {
  		XmlDocument doc = new XmlDocument();
  		// With no resolver set, external DTDs and entities that the file refers to are not
  		// fetched.
  		doc.XmlResolver = null;

		  if (File.Exists(filename))
		  {
		    doc.Load(filename);
		    XmlNodeList nodeList;
		    // This matches Field elements at any depth. A missing child element leaves that
		    // property at its default: an empty string, 0 or false.
		    nodeList = doc.GetElementsByTagName("Field");
		 
		  	if(nodeList.Count>0)
		    {
		      for(int i = 0; i<nodeList.Count; i++)
		      {
		        // Each field takes this collection's language.
		        ManuallyRequestField field = new ManuallyRequestField(sLanguage);

		        if(nodeList.Item(i).SelectSingleNode("Name")!=null)
		        {
	            field.Name = nodeList.Item(i).SelectSingleNode("Name").InnerText;
		        }

		        if(nodeList.Item(i).SelectSingleNode("DisplayName")!=null)
		        {
	            field.DisplayName = nodeList.Item(i).SelectSingleNode("DisplayName").InnerText;
		        }

		        if(nodeList.Item(i).SelectSingleNode("LanguageID")!=null)
		        {
		        	try
		        	{
		            // A non-numeric value such as "abc" is swallowed and leaves LanguageID at 0.
		            field.LanguageID = Convert.ToInt32(nodeList.Item(i).SelectSingleNode("LanguageID").InnerText,10);
		          }
		          catch(Exception)
		          {
		          }
		        }

		        if(nodeList.Item(i).SelectSingleNode("DefaultValue")!=null)
		        {
	            field.DefaultValue = nodeList.Item(i).SelectSingleNode("DefaultValue").InnerText;
		        }

		        if(nodeList.Item(i).SelectSingleNode("IsRequired")!=null)
		        {
	            // Only "yes" in any case, such as "YES", gives true. Values like "true" or "1"
	            // give false.
	            field.IsRequired = (nodeList.Item(i).SelectSingleNode("IsRequired").InnerText.ToLower()=="yes") ? true : false;
		        }
		        // Fields are appended without clearing the list, so calling ReadFromFile again on
		        // the same collection adds duplicates.
		        this.List.Add(field);
		      }
		    }
		  }
		  else
		  {
		    // A missing file throws instead of leaving the collection empty, so both constructors
		    // fail when given a bad path.
		    throw new Exception("The file " + filename + " doesn't exist!"); 
		  }
		}
	}
