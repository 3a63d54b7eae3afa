/*
 * Hosts an RMaxicode symbol in a Windows Forms control with auto-resize turned on. The
 * Data-category properties read and write the wrapped instance directly, and each paint copies the
 * control's current size into it before it draws on the supplied Graphics.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SELTANIA.RMaxicode
{
	public class RMaxicodeControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// One RMaxicode instance per control, created with the control; every property and each
		/// paint go through it.
		/// </summary>
		RMaxicode maxicode=new RMaxicode();	public RMaxicodeControl() {maxicode.setAutoResize(true);}
		/// <summary>
		/// Returns the same instance the properties use, so settings changed through it show in the
		/// properties and in the next paint.
		/// </summary>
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

		/// <summary>
		/// Left empty so that no background is erased before OnPaint; the control draws only what
		/// maxicode.paint draws.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {}
		/// <summary>
		/// The size is copied on every paint, so after a resize the symbol is drawn at the
		/// control's new width and height.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe) {maxicode.Size.Width=base.Size.Width;maxicode.Size.Height=base.Size.Height;maxicode.paint(pe.Graphics);}
	}
}
