/*
 * Shows the first command-line argument, or an empty string, as a MaxiCode filling a window.
 */
using System;
using System.Windows.Forms;
using SELTANIA.RMaxicode;

class Example
{
	[STAThread] static void Main(String[] args) {Form form=new Form();form.Controls.Add(new RMaxicodeControl{Dock=DockStyle.Fill,Data=args.Length>0?args[0]:""});Application.Run(form);}
}
