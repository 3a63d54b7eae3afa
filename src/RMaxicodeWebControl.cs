/*
 * Renders an RMaxicode symbol for ASP.NET by saving it as a GIF on the server and writing an img
 * tag that points to it. Render keeps reusing one generated file name for as long as that file
 * still exists, and otherwise picks a new random "seltania" name. Before each save, cleanupFolder
 * deletes any "seltania*.gif" in the image folder older than ImageRetainTime minutes. The folder
 * is LocalImageDirectory, or the process's current directory when that is empty. ImageHTMLPrefix
 * is the only part that changes the URL written into the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace SELTANIA.RMaxicode
{
	public class RMaxicodeWebControl : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// imageFile is the bare file name used in the URL; imagePath is that name joined with the
		/// local directory and is used on disk.
		/// </summary>
		RMaxicode maxicode=new RMaxicode();		String imageFile="";	String imagePath="";	String localImageDirectory="";	String imageHtmlPrefix="";
		/// <summary>
		/// Seeded from a new Guid's hash rather than the clock; it supplies the numbers in
		/// generated file names.
		/// </summary>
		Random random=new Random(Guid.NewGuid().GetHashCode());	int imageRetainTime=30;
		public RMaxicodeWebControl() {}
		public RMaxicode getMaxicode() {return maxicode;}
		[System.ComponentModel.Category("Data"),System.ComponentModel.Description("Data to encode")] 
		public String Data {get {return getMaxicode().getData();} set {getMaxicode().setData(value);}}
		[System.ComponentModel.Category("Data"),System.ComponentModel.Description("Zip Code")] 
		public String ZipCode {get {return getMaxicode().getZipCode();} set {getMaxicode().setZipCode(value);}}
		[System.ComponentModel.Category("Data"),System.ComponentModel.Description("Service Class")] 
		public String ServiceClass {get {return getMaxicode().getServiceClass();} set {getMaxicode().setServiceClass(value);}}
		[System.ComponentModel.Category("Data"),System.ComponentModel.Description("Country")] 
		public String Country {get {return getMaxicode().getCountry();} set {getMaxicode().setCountry(value);}}
		[System.ComponentModel.Category("Data"),System.ComponentModel.Description("Number of codes")] 
		public int NumberOfCodes {get {return getMaxicode().getNumberOfCodes();} set {getMaxicode().setNumberOfCodes(value);}}
		[System.ComponentModel.Category("Data"),System.ComponentModel.Description("Position of code")] 
		public int PositionOfCode {get {return getMaxicode().getPositionOfCode();} set {getMaxicode().setPositionOfCode(value);}}
		[System.ComponentModel.Category("Data"),System.ComponentModel.Description("Resolution")] 
		public int Resolution {get {return getMaxicode().getResolution();} set {getMaxicode().setResolution(value);}}

 		[System.ComponentModel.Category("Misc"),System.ComponentModel.Description("Current image file")] 
		public String ImageFile {get{return imageFile;}}
		[System.ComponentModel.Category("Misc"),System.ComponentModel.Description("Image directory in HTML code")] 
		public String ImageHTMLPrefix {get{return imageHtmlPrefix;} set{imageHtmlPrefix=value;}}
		[System.ComponentModel.Category("Misc"),System.ComponentModel.Description("Delete gif file on server after X minutes")] 
		public int ImageRetainTime {get{return imageRetainTime;} set{imageRetainTime=value;}}
		[System.ComponentModel.Category("Misc"),System.ComponentModel.Description("Local image directory")] 
		public String LocalImageDirectory {get{return localImageDirectory;} set{localImageDirectory=value;}}
		protected override void Render(HtmlTextWriter writer) 
		{
			// A remembered path whose file has disappeared is cleared, so a new name is generated
			// below.
			if (imagePath.CompareTo("")!=0) {FileInfo fi=new FileInfo(imagePath); if (!fi.Exists) imagePath="";}
			// Runs after the existence check, so a file removed here in the same call keeps its
			// name and is simply written again.
			cleanupFolder();
			// Next(100000) gives 0 to 99999, e.g. "seltania4217.gif"; the name matches
			// cleanupFolder's pattern, so the file ages out like the others.
			if (imagePath.CompareTo("")==0) imageFile="seltania"+random.Next(100000)+".gif";
			imagePath=imageFile; if (localImageDirectory.CompareTo("")!=0) imagePath=Path.Combine(localImageDirectory,imagePath);
			FileInfo fi2=new FileInfo(imagePath);
			// The cast drops any fraction of the Unit value, e.g. 120.7 becomes 120.
			maxicode.Size.Width=(int)Width.Value;
			maxicode.Size.Height=(int)Height.Value;
			Console.WriteLine(fi2.FullName);
			maxicode.saveToFile(fi2.FullName,"GIF");
			String path=imageFile;
			// The prefix is joined without a separator, so "img/" and "seltania42.gif" give
			// "img/seltania42.gif".
			if (imageHtmlPrefix.CompareTo("")!=0) path=imageHtmlPrefix+imageFile;			
			writer.Write("<img src=\""+path+"\"  />");
		}
		void cleanupFolder()
		{
			String folder=Environment.CurrentDirectory;	
			if (localImageDirectory.CompareTo("")!=0) folder=localImageDirectory;
			String[] files=Directory.GetFiles(folder,"seltania*.gif");
			for (int i=0;i<files.GetLength(0);i++) 
			{
				FileInfo fi=new FileInfo(files[i]);
				DateTime dt=DateTime.Now;
				// A file is deleted once now is later than its write time plus the retain time.
				// With 30 minutes, a file written at 10:00 is deleted at 10:31 but kept at exactly
				// 10:30.
				if (dt.Subtract(fi.LastWriteTime.AddMinutes(imageRetainTime)).TotalMinutes>0) File.Delete(files[i]);
			}	
		}
	}
}
