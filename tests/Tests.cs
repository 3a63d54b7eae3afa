/*
 * Checks both controls by rendering symbols and reading them back with the ZXing MaxiCode reader.
 * draw paints the control into a 300×300 bitmap, and decode reads it as a pure barcode. render
 * captures the web control's HTML, and folder gives each web test a fresh temporary directory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Web.UI;
using SELTANIA.RMaxicode;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Maxicode;

public class Tests
{
	static String decode(Bitmap b) {return new MaxiCodeReader().decode(new BinaryBitmap(new HybridBinarizer(new BitmapLuminanceSource(b))),new Dictionary<DecodeHintType,object>{{DecodeHintType.PURE_BARCODE,true}}).Text;}
	static String folder() {return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString())).FullName;}
	static String render(RMaxicodeWebControl c) {StringWriter s=new StringWriter();c.RenderControl(new HtmlTextWriter(s));return s.ToString();}
	static String draw(RMaxicodeControl c) {Bitmap b=new Bitmap(300,300);c.Size=b.Size;c.DrawToBitmap(b,new Rectangle(0,0,300,300));return decode(b);}

	/// <summary>
	/// Mixes characters from several code sets, and also tries empty data.
	/// </summary>
	[Theory,InlineData("Hello World, café 123 é!{x}\t¿É"),InlineData("")]
	public void ControlDrawsData(String data) {Assert.Equal(data,draw(new RMaxicodeControl{Data=data}));}

	/// <summary>
	/// Numeric postal codes come back as given; others come back upper-cased and padded to six,
	/// joined to country and service class by group separators.
	/// </summary>
	[Theory,InlineData("152382802","152382802"),InlineData("b1050","B1050 ")]
	public void CarrierMessage(String zip,String postal) {Assert.Equal(postal+"\u001d840\u001d001\u001dParcel",draw(new RMaxicodeControl{ZipCode=zip,Country="840",ServiceClass="1",Data="Parcel"}));}

	/// <summary>
	/// Position 2 of 3 is read back as a prefix before the text.
	/// </summary>
	[Fact]
	public void StructuredAppend() {Assert.Equal("\uFFFCJPart two",draw(new RMaxicodeControl{NumberOfCodes=3,PositionOfCode=2,Data="Part two"}));}

	[Fact]
	public void ControlRejectsDataOverCapacity()
	{
		// 93 is the limit without a postal code; with one, 85 already exceeds the 84 available.
		Assert.Equal(new String('A',93),draw(new RMaxicodeControl{Data=new String('A',93)}));	Assert.Throws<ArgumentException>(()=>draw(new RMaxicodeControl{Data=new String('A',94)}));
		Assert.Throws<ArgumentException>(()=>draw(new RMaxicodeControl{ZipCode="1",Data=new String('A',85)}));
	}

	[Fact]
	public void WebControlWritesImageAndTag()
	{
		// The image is written to LocalImageDirectory, and the tag's src is the prefix plus
		// ImageFile.
		RMaxicodeWebControl c=new RMaxicodeWebControl{LocalImageDirectory=folder(),ImageHTMLPrefix="images/",Data="Web 42"};	String html=render(c);
		Assert.Equal("<img src=\"images/"+c.ImageFile+"\"  />",html);	c.ImageHTMLPrefix="";	Assert.Equal("<img src=\""+c.ImageFile+"\"  />",render(c));	Assert.Equal("Web 42",decode(new Bitmap(Path.Combine(c.LocalImageDirectory,c.ImageFile))));
	}

	[Fact]
	public void WebControlDeletesOldImages()
	{
		String d=folder(),old=Path.Combine(d,"seltaniaold.gif"),fresh=Path.Combine(d,"seltaniafresh.gif");
		// Rendering removes a file last written 31 minutes ago and keeps a new one.
		File.WriteAllText(old,"");	File.WriteAllText(fresh,"");	File.SetLastWriteTime(old,DateTime.Now.AddMinutes(-31));
		render(new RMaxicodeWebControl{LocalImageDirectory=d});	Assert.False(File.Exists(old));	Assert.True(File.Exists(fresh));
	}
}
