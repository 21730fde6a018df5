/*
 * Reassembles one text from overlapping fragment files. The user picks files, and the search
 * button reads them as windows-1250 and orders them by matching the end of one fragment to the
 * start of another. The save button then writes them in that order without the repeated overlap.
 * The click handlers share their state through fields: the file names and contents, the order
 * array poradi and the per-file overlap offsets in start. The buttons are meant to be used in
 * order: select, search, save.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace SkladaniTextu
{
	/// <summary>
	/// Popis shrnutí pro HlavniOkno.
	/// </summary>
	public class HlavniOkno : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btSoubory;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button btVyhledat;
		private String[] nazvysouboru;
		private String[] obsahsouboru;
		/// <summary>
		/// poradi maps each position in the assembled order to a file index, and start holds, for
		/// each file index, how many leading characters of that file already appear at the end of
		/// its predecessor.
		/// </summary>
		private int[] poradi;
		private int[] start;
		private int pocetsouboru;
		private int prvni;
		/// <summary>
		/// Number of leading positions in poradi that are left out of both the final listing and
		/// the saved output.
		/// </summary>
		private int pocetnezaraditelnych;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Button btUloz;

		
		private System.ComponentModel.Container components;

		public HlavniOkno()
		{
			//
			// Požadavek na podporu zpracování Windows Form Designer
			//
			InitializeComponent();
		}

		/// <summary>
		/// Uvolnit všechny používané prostředky.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Kód vygenerovaný Návrhářem Windows Forms
		/// <summary>
		/// Vyžadovaná metoda pro podporu Návrháře - neupravovat
		/// obsah této metody v editoru kódu.
		/// </summary>
		private void InitializeComponent()
		{
			this.btSoubory = new System.Windows.Forms.Button();
			this.openFileDialog1 = new OpenFileDialog();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.btVyhledat = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.btUloz = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btSoubory
			// 
			this.btSoubory.Location = new System.Drawing.Point(22, 24);
			this.btSoubory.Name = "btSoubory";
			this.btSoubory.Size = new System.Drawing.Size(117, 23);
			this.btSoubory.TabIndex = 0;
			this.btSoubory.Text = "Vyber Soubory";
			this.btSoubory.UseVisualStyleBackColor = true;
			this.btSoubory.Click += new System.EventHandler(this.btSoubory_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Multiselect = true;
			// 
			// textBox1
			// 
			this.textBox1.AcceptsReturn = true;
			this.textBox1.Location = new System.Drawing.Point(28, 71);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(535, 360);
			this.textBox1.TabIndex = 3;
			this.textBox1.WordWrap = false;
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// btVyhledat
			// 
			this.btVyhledat.Location = new System.Drawing.Point(161, 24);
			this.btVyhledat.Name = "btVyhledat";
			this.btVyhledat.Size = new System.Drawing.Size(135, 22);
			this.btVyhledat.TabIndex = 1;
			this.btVyhledat.Text = "Spustit vyhledávání";
			this.btVyhledat.UseVisualStyleBackColor = true;
			this.btVyhledat.Click += new System.EventHandler(this.btVyhledat_Click);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog1_FileOk);
			// 
			// btUloz
			// 
			this.btUloz.Location = new System.Drawing.Point(324, 26);
			this.btUloz.Name = "btUloz";
			this.btUloz.Size = new System.Drawing.Size(135, 20);
			this.btUloz.TabIndex = 2;
			this.btUloz.Text = "Uložit soubor";
			this.btUloz.UseVisualStyleBackColor = true;
			this.btUloz.Click += new System.EventHandler(this.btUloz_Click);
			// 
			// HlavniOkno
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(591, 443);
			this.Controls.Add(this.btUloz);
			this.Controls.Add(this.btVyhledat);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.btSoubory);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "HlavniOkno";
			this.Text = "Skládání textu";
			this.Load += new System.EventHandler(this.HlavniOkno_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Hlavní vstupní bod aplikace.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new HlavniOkno());
		}

		private void HlavniOkno_Load(object sender, System.EventArgs e)
		{
		}

		private void btSoubory_Click(object sender, System.EventArgs e)
		{
            openFileDialog1.InitialDirectory = ".";
            openFileDialog1.RestoreDirectory = true;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				pocetsouboru = openFileDialog1.FileNames.Length;
				nazvysouboru = openFileDialog1.FileNames;
				textBox1.Lines = nazvysouboru;
				// Contents stay null until the search reads them, which btUloz_Click uses to tell
				// that no search has run yet.
				obsahsouboru = new String[pocetsouboru];
				poradi = new int[pocetsouboru];
				Array.Clear(poradi, 0, pocetsouboru);
				start = new int[pocetsouboru];
				Array.Clear(poradi, 0, pocetsouboru);
			}
		}

		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void btVyhledat_Click(object sender, System.EventArgs e)
		{
			int i;
			int j;
			int k;
			int l;
			int max;
			int tmp;
			int nasel;
			int prvniprazdny;
			int pridano; // předchůdci už přesunutí na pozici prvni stojí za ní v řetězci, znovu se nehledají
			Encoding win1250 = Encoding.GetEncoding("windows-1250");

			if (pocetsouboru == 0) { return; }

			for (i = 0; i < pocetsouboru; i++)
			{
				textBox1.AppendText(Environment.NewLine + "Načítám soubor: " + Environment.NewLine +  nazvysouboru[i]);
				obsahsouboru[i] = File.ReadAllText(nazvysouboru[i], win1250);
				GC.Collect();
			}
			
			textBox1.AppendText(Environment.NewLine + "Zpracovávám data, pocet souboru: " + pocetsouboru + Environment.NewLine);
			
			for (i = 0; i < pocetsouboru; i++)
			{
				poradi[i] = i;
			}

			pocetnezaraditelnych = 0;
			prvni = 0;
			prvniprazdny = 0;
			pridano = 0;

			// Each pass takes the fragment at position prvni and looks for a predecessor among the
			// positions after it that are not yet chained; on success the predecessor moves into
			// position prvni, so the chain grows backwards from there.
			do
			{
				textBox1.AppendText("Hledám shodu k souboru: " + nazvysouboru[poradi[prvni]] + Environment.NewLine);
				Application.DoEvents();
				nasel = 0;
				for (i = prvni + 1 + pridano; i < pocetsouboru; i++)
				{
					// Starting j at the length difference keeps the compared suffix no longer than
					// the current fragment, and stopping at Length - 10 requires an overlap of at
					// least 11 characters. For lengths 100 and 40, j runs from 60 to 89; a match
					// at j = 70 means a 30-character overlap, stored as start = 30.
					if (obsahsouboru[poradi[prvni]].Length < obsahsouboru[poradi[i]].Length) { max = obsahsouboru[poradi[i]].Length - obsahsouboru[poradi[prvni]].Length; } else { max = 0; }
					for (j = max; j < obsahsouboru[poradi[i]].Length - 10; j++)
					{
						// A cheap first-character test runs before the full comparison of the
						// suffix from j with the start of the current fragment.
						if ((obsahsouboru[poradi[i]][j] == obsahsouboru[poradi[prvni]][0]) 
							&& string.Compare(obsahsouboru[poradi[i]], j, obsahsouboru[poradi[prvni]], 0, obsahsouboru[poradi[i]].Length - j) == 0)
						{
							this.textBox1.AppendText("Nalezena shoda: " + nazvysouboru[poradi[prvni]] + " " + nazvysouboru[poradi[i]] + Environment.NewLine);
							start[poradi[prvni]] = obsahsouboru[poradi[i]].Length - j;
							// Shifts positions prvni..i-1 up by one and puts file i at prvni; with
							// poradi [0,1,2,3], prvni 0 and i 2, it becomes [2,0,1,3].
							for (k = i; k > prvni; k--)
							{
								tmp = poradi[k];
								poradi[k] = poradi[k - 1];
								poradi[k - 1] = tmp;
							}
							prvniprazdny = 0;
							// pridano counts the chain members now standing right after prvni, so
							// the next search skips them.
							pridano++;
							nasel = 1;
							break;
						}
					}
					if (nasel == 1) { break; }
				}
				if (nasel == 0)
				{
					// With no predecessor found, only the fragment at the previous position is
					// tested, to set this fragment's overlap offset before prvni advances.
					l = prvni - 1;
					if (l >= 0)
					{
						if (obsahsouboru[poradi[prvni]].Length < obsahsouboru[poradi[l]].Length) { max = obsahsouboru[poradi[l]].Length - obsahsouboru[poradi[prvni]].Length; } else { max = 0; }
						for (k = max; k < obsahsouboru[poradi[l]].Length - 10; k++)
						{
							if ((obsahsouboru[poradi[l]][k] == obsahsouboru[poradi[prvni]][0]) 
								&& string.Compare(obsahsouboru[poradi[l]], k, obsahsouboru[poradi[prvni]], 0, obsahsouboru[poradi[l]].Length - k) == 0)
							{
								this.textBox1.AppendText("Nalezena shoda: " + nazvysouboru[poradi[prvni]] + " " + nazvysouboru[poradi[l]] + Environment.NewLine);
								nasel = 1; start[poradi[prvni]] = obsahsouboru[poradi[l]].Length - k; break;
							}
						}
					}
					prvni++;
					pridano = 0;
				}
				// A failure counts as unplaceable only when the previous pass also failed.
				if ((nasel == 0) && (prvniprazdny != 0)) { pocetnezaraditelnych++; }
				if (nasel == 0) { prvniprazdny = 1; }
			}
			while (prvni < pocetsouboru);

			this.textBox1.AppendText(Environment.NewLine + "Hledání skončeno, pořadí fragmentů" + Environment.NewLine);
			for (i = pocetnezaraditelnych; i < pocetsouboru; i++)
			{
				this.textBox1.AppendText(i + ": " + nazvysouboru[poradi[i]] + Environment.NewLine);
			}
			this.textBox1.AppendText("Nezařaditelných fragmentů:" + pocetnezaraditelnych + Environment.NewLine);
		}

		private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void btUloz_Click(object sender, System.EventArgs e)
		{
			int i;
			Encoding win1250 = Encoding.GetEncoding("windows-1250");
			if ((pocetsouboru == 0) || (obsahsouboru[0] == null)) { return; }
			saveFileDialog1.InitialDirectory = ".";
			saveFileDialog1.RestoreDirectory = true;
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// The output file is deleted first because the fragments are then appended to it
				// one by one.
				File.Delete(saveFileDialog1.FileName);
				for (i = pocetnezaraditelnych; i < pocetsouboru; i++)
				{
					// Substring(start) drops the overlap that the previous fragment already wrote.
					File.AppendAllText(saveFileDialog1.FileName, obsahsouboru[poradi[i]].Substring(start[poradi[i]]), win1250);
					obsahsouboru[poradi[i]].Remove(0);
					Application.DoEvents();
					GC.Collect();
				}
			}

			textBox1.AppendText("Soubor uložen: " + saveFileDialog1.FileName + Environment.NewLine);
		}
	}
}
