/*
 * Encodes text and optional postal fields into 144 six-bit MaxiCode codewords and draws them as a
 * 33-row grid of hexagons around a ringed finder. encode builds the primary message from mode,
 * postal code, country and service class, then the data codewords, and adds Reed-Solomon checks.
 * paint maps each codeword bit to a module through the static at table and fills the dark ones.
 * saveToFile renders to a bitmap and writes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace SELTANIA.RMaxicode
{
	public class RMaxicode
	{
		public Size Size;	bool autoResize=false;	String data="";	String zipCode="";	String serviceClass="";	String country="";
		/// <summary>
		/// The two append fields only take effect when the count is 2 to 8. resolution sets the
		/// symbol width to 1.11×resolution pixels when autoResize is off.
		/// </summary>
		int numberOfCodes=1;	int positionOfCode=1;	int resolution=200;
		public void setAutoResize(bool value) {autoResize=value;}
		public String getData() {return data;}	public void setData(String value) {data=value;}
		public String getZipCode() {return zipCode;}	public void setZipCode(String value) {zipCode=value;}
		public String getServiceClass() {return serviceClass;}	public void setServiceClass(String value) {serviceClass=value;}
		public String getCountry() {return country;}	public void setCountry(String value) {country=value;}
		public int getNumberOfCodes() {return numberOfCodes;}	public void setNumberOfCodes(int value) {numberOfCodes=value;}
		public int getPositionOfCode() {return positionOfCode;}	public void setPositionOfCode(int value) {positionOfCode=value;}
		public int getResolution() {return resolution;}	public void setResolution(int value) {resolution=value;}

		// code sets A-E: character at its value, X where the value is no character
		static String X="\uffff",F=X+"\x1c\x1d\x1e"+X;
		static String[] sets={"\r"+R(65,26)+F+" "+X+"\"#$%&'()*+,-./0123456789:","`"+R(97,26)+F+"{"+X+"}~\x7f;<=>?[\\]^_ ,./:@!|",
			R(192,27)+F+R(219,5)+"ª¬±²³µ¹º¼½¾"+R(128,10)+X+" ",R(224,27)+F+R(251,5)+"¡¨«¯°´·¸»¿"+R(138,11)+X+" ",
			R(0,27)+X+X+X+"\x1b"+X+R(28,4)+R(159,2)+"¢£¤¥¦§©\xad®¶"+R(149,10)+X+" "};
		// row+48, column+48 of bits 1..120 around the finder
		static String finder="?CAC9@:@;A;@F=F<G=G<EAF@9=9<:=:<<:D:DB<C<B=C=B>CG?G>BCCCCBDC?8A8E:G;F?F>9?9>:?:>::;:AE9C9B:C;C;B?6@6A7A6?E?D<9<8=9=8>9>8B9B8C9C8D9D8ECEBFCFBGCGBE9E8F9F8G9G89998:9:8;9;8<E<D=E=D>E>DBEBDCECDDEDDB7B6C7C6D7D6<7<6=7=6>7>69E9D:E:D;E;DEEEDFEFDGEGD";
		/// <summary>
		/// exp holds the GF(64) powers twice over, so mul can add two logs up to 124 without a
		/// modulo. An at value of 0 leaves a module light.
		/// </summary>
		static int[] exp=new int[126],log=new int[64],at=new int[990];	// at: bit number (1..864) of each module, -1 always dark
		static RMaxicode()
		{
			// Each step doubles x and reduces by 0x43 (x^6+x+1) once x passes 63.
			for (int i=0,x=1;i<63;i++,x=x<<1^(x>31?0x43:0)) {exp[i]=exp[i+63]=x;log[x]=i;}
			// Rows form 11 bands of three, and columns form 14 pairs. Each kept 3×2 block holds
			// one codeword, numbered from 20 and walked left to right on even bands and right to
			// left on odd ones. Bands 3 to 7 skip the central pairs, which hold the finder and its
			// bits.
			for (int q=0,n=20;q<11;q++) for (int k=0;k<14;k++)
			{
				int p=q%2==0?k:13-k; if (p<11&&p>(q>3&&q<7?2:q%4==3?3:13)) continue;
				// The even column gets bits 2, 4 and 6 of codeword n, and the odd column gets bits
				// 1, 3 and 5. Band 0, pair 0 gives at[0]=122, at[1]=121 and at[30]=124.
				for (int i=0;i<3;i++) {at[(3*q+i)*30+2*p]=n*6+2*i+2;at[(3*q+i)*30+2*p+1]=n*6+2*i+1;}	n++;
			}
			// Bits 817 to 864, the last eight codewords, go in columns 28 and 29. Even rows get
			// two modules, and odd rows get only column 28, because odd rows sit half a module
			// further right.
			for (int r=1,b=816;r<33;r++) {if (r%2==0) at[r*30+29]=++b; at[r*30+28]=++b;}
			for (int i=0;i<120;i++) at[(finder[2*i]-48)*30+finder[2*i+1]-48]=i+1;
			foreach (int m in new int[]{28,29,280,281,311,457,488,500,530,670,677,700,707}) at[m]=-1;
		}
		static String R(int first,int count) {String s="";for (int i=0;i<count;i++) s+=(char)(first+i);return s;}
		/// <summary>
		/// log[0] has no meaning, so a zero factor returns 0 first.
		/// </summary>
		static int mul(int a,int b) {return a==0||b==0?0:exp[log[a]+log[b]];}
		// Reed-Solomon: n data codewords at cw[start+step*i], then k check codewords
		static void rs(int[] cw,int start,int step,int n,int k)
		{
			int[] g=new int[k+1],r=new int[k];	g[0]=1;
			// Multiplies out the product of (x+α^i) for i=1..k. g[j] is the x^j coefficient, and
			// g[k] ends as 1.
			for (int i=1;i<=k;i++) for (int j=i;j>=0;j--) g[j]=(j>0?g[j-1]:0)^mul(g[j],exp[i]);
			// Divides by g in a shift register, feeding back the top remainder term r[k-1] with
			// each data codeword.
			for (int i=0;i<n;i++) {int f=cw[start+step*i]^r[k-1];for (int j=k-1;j>=0;j--) r[j]=(j>0?r[j-1]:0)^mul(f,g[j]);}
			// Writes the remainder highest term first, at the same stride as the data.
			for (int i=0;i<k;i++) cw[start+step*(n+i)]=r[k-1-i];
		}
		/// <summary>
		/// Returns cw with the primary message in 0-9 and its checks in 10-19, data in 20-103, and
		/// interleaved checks in 104-143.
		/// </summary>
		int[] encode()
		{
			List<int> d=new List<int>();	int[] cw=new int[144];	int cur=0;	long c,s,p=0;
			// Appends codeword 33, then (pos-1)<<3|(count-1); position 2 of 3 gives 10.
			if (numberOfCodes>1&&numberOfCodes<9) {d.Add(33);d.Add((positionOfCode-1)<<3|numberOfCodes-1);}
			foreach (char ch in data) for (int k=0;k<5;k++)
			{
				// Tries the current set first, then the other of A and B, then C, D and E. Moving
				// between A and B adds 63 and latches. C, D and E add 60 to 62 and shift for one
				// character only. For example, "aB" yields 63,1,63,2. A character found in no set
				// adds nothing.
				int t=k<2?cur^k:k,v=sets[t].IndexOf(ch); if (v<0) continue;
				if (t!=cur) d.Add(t<2?63:58+t); if (t<2) cur=t; d.Add(v); break;
			}
			// Mode 4 means no postal code, mode 2 a numeric one, and mode 3 any other. An
			// unparsable country or service class becomes 0.
			int mode=zipCode==""?4:zipCode.All(char.IsDigit)?2:3;	long.TryParse(country,out c);	long.TryParse(serviceClass,out s);
			// Mode 4 also carries data in cw[1..9], which gives 93 codewords; the other modes have
			// only the 84 in cw[20..103].
			if (d.Count>(mode==4?93:84)) throw new ArgumentException("Data exceeds the symbol's capacity");
			// The number fills the low 30 bits and the digit count sits above them, so "152382802"
			// puts 9 at bit 30.
			if (mode==2) p=long.Parse(zipCode)|(long)zipCode.Length<<30;
			// Upper-cases the postal code and pads or cuts it to six characters, storing each as
			// its six-bit set A value.
			if (mode==3) foreach (char ch in zipCode.ToUpper().PadRight(6).Substring(0,6)) p=p<<6|sets[0].IndexOf(ch);
			// Mode takes bits 0-3, postal 4-39, country 40-49 and service class 50-59. These 60
			// bits split into ten codewords, low bits first; in mode 4, cw[1..9] are then
			// overwritten by data.
			long primary=mode|p<<4|c<<40|s<<50;
			for (int i=0;i<10;i++) cw[i]=(int)(primary>>6*i&63);
			// Pads with codeword 33 and skips indices 10-19, which hold the primary checks.
			for (int i=mode==4?1:20,j=0;i<104;i++) {if (i==10) i=20; cw[i]=j<d.Count?d[j++]:33;}
			// The even and odd indices from 20 each get 42 data codewords and 20 checks, ending at
			// 142 and 143.
			rs(cw,0,1,10,10);	rs(cw,20,2,42,20);	rs(cw,21,2,42,20);	return cw;
		}
		public void paint(Graphics g)
		{
			// Each module is w wide and rows are 1.5h apart, with h=w/√3, so 33 rows span 50h and
			// 30 columns span 30w. autoResize picks the largest w that fits Size; otherwise
			// w=1.11×resolution/30, which is 7.4 at 200.
			int[] cw=encode();	double w=autoResize?Math.Min(Size.Width/30.0,Size.Height*Math.Sqrt(3)/50):1.11*resolution/30,h=w/Math.Sqrt(3);
			float a=(float)w/2,b=(float)h/2,e=(float)h;
			g.FillRectangle(Brushes.White,0,0,Size.Width,Size.Height);
			// Bit b is bit (b-1)%6 of codeword (b-1)/6, counted from the most significant bit.
			for (int m=0;m<990;m++) if (at[m]<0||at[m]>0&&(cw[(at[m]-1)/6]>>5-(at[m]-1)%6&1)==1)
			{
				// Odd rows shift half a module right.
				float x=(float)(w*(m%30+0.5+m/30%2*0.5)),y=(float)(h*(1.5*(m/30)+1));
				g.FillPolygon(Brushes.Black,new PointF[]{new PointF(x,y-e),new PointF(x+a,y-b),new PointF(x+a,y+b),new PointF(x,y+e),new PointF(x-a,y+b),new PointF(x-a,y-b)});
			}
			// Draws six alternating rings, largest first so each smaller one paints over it,
			// centred on row 16, column 14.
			for (int i=0;i<6;i++) {float r=(float)(4.5*w-i*(0.9*w-0.2*h));g.FillEllipse(i%2==0?Brushes.Black:Brushes.White,(float)(14.5*w)-r,25*e-r,2*r,2*r);}
		}
		public void saveToFile(String file,String format)
		{
			// An empty Size is replaced by the resolution-based symbol size for rendering, then
			// restored.
			Size s=Size;	if (Size.IsEmpty) Size=new Size((int)Math.Ceiling(1.11*resolution),(int)Math.Ceiling(1.11*resolution*5/3/Math.Sqrt(3)));
			Bitmap b=new Bitmap(Size.Width,Size.Height);	Graphics g=Graphics.FromImage(b);	paint(g);	g.Dispose();	Size=s;
			// format is an ImageFormat name such as Png.
			b.Save(file,(ImageFormat)new ImageFormatConverter().ConvertFromString(format));	b.Dispose();
		}
	}
}
