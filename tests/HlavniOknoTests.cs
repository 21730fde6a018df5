/*
 * Drives the main window the way a user would. xUnit builds a fresh instance for each test, so
 * each test gets its own temp folder of windows-1250 fragment files, made the current directory,
 * and a freshly shown window. Buttons are found by caption and clicked, a timer types the answer
 * into any file dialog that opens, and the results are read from the window's single text box or
 * from the saved file. Dispose closes the window, restores the directory and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SkladaniTextu
{
	/// <summary>
	/// Testy hlavního okna: tlačítka se mačkají a souborové dialogy se vyplňují jako uživatel.
	/// </summary>
	public class HlavniOknoTests : IDisposable
	{
		/// <summary>
		/// Fragments are written in this code page and the saved file is compared byte for byte in
		/// it, so every Czech letter must round-trip exactly.
		/// </summary>
		static readonly Encoding win1250 = Encoding.GetEncoding("windows-1250");
		const string text = "Příliš žluťoučký kůň úpěl ďábelské ódy nad šumícím potokem, kde se v létě koupaly děti ze vsi.";
		readonly string puvodni = Environment.CurrentDirectory;
		readonly string adresar = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		readonly HlavniOkno okno = new HlavniOkno();

		public HlavniOknoTests()
		{
			// a, b, c: text po částech, sousední se překrývají 15 znaky; x nenavazuje na nic
			Zapis("a.txt", text.Substring(0, 40));
			Zapis("b.txt", text.Substring(25, 45));
			Zapis("c.txt", text.Substring(55));
			Zapis("x.txt", "Tento úryvek nepatří nikam, žádná shoda.");
			Zapis("slozeno.txt", "Starý obsah, uložení ho celý přepíše.");
			// The switch comes after the files are written; the window then lists selections
			// relative to ".", which the assertions rebuild with Path.Combine(".", n).
			Environment.CurrentDirectory = adresar;
			okno.Show();
		}

		public void Dispose()
		{
			okno.Dispose();
			Environment.CurrentDirectory = puvodni;
			Directory.Delete(adresar, true);
		}

		void Zapis(string nazev, string obsah)
		{
			File.WriteAllText(Path.Combine(adresar, nazev), obsah, win1250);
		}

		TextBox vypis => okno.Controls.OfType<TextBox>().Single();

		// Stiskne tlačítko; otevře-li se dialog, napíše do něj odpověď a potvrdí ji, stejně tak dotaz na přepsání souboru.
		void Klikni(string tlacitko, string odpoved = null)
		{
			// This WinForms timer ticks on the UI thread, so it runs while the modal dialog pumps
			// messages. Each tick takes the newest open form, types into its ComboBox if that is
			// the active control, and clicks its accept button. BeginInvoke lets the tick return
			// first. The timer keeps ticking, so an overwrite prompt is accepted too.
			using (var casovac = new Timer { Interval = 300 })
			{
				casovac.Tick += (s, e) =>
				{
					Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
					if (dialog == okno) { return; }
					if (dialog.ActiveControl is ComboBox) { dialog.ActiveControl.Text = odpoved; }
					dialog.BeginInvoke((Action)dialog.AcceptButton.PerformClick);
				};
				// The timer runs only when an answer is given; clicks that pass none expect no
				// dialog.
				if (odpoved != null) { casovac.Start(); }
				okno.Controls.OfType<Button>().Single(b => b.Text == tlacitko).PerformClick();
			}
		}

		void Vyber(params string[] nazvy)
		{
			// Several names are quoted and space-separated, e.g. "a.txt" "b.txt".
			Klikni("Vyber Soubory", string.Join(" ", nazvy.Select(n => "\"" + n + "\"")));
		}

		[Theory]
		[InlineData(0, "a.txt", "b.txt", "c.txt")]
		[InlineData(0, "b.txt", "a.txt", "c.txt")] // předchůdce vybraný až po fragmentu se zařadí před něj
		[InlineData(1, "x.txt", "a.txt", "b.txt", "c.txt")] // nezařaditelný úvodní fragment se počítá a neuloží
		public void VybraneFragmentySeradiAUlozeniZapiseCelyText(int nezaraditelnych, params string[] nazvy)
		{
			Vyber(nazvy);
			Assert.Equal(nazvy.Select(n => Path.Combine(".", n)), vypis.Lines);

			Klikni("Spustit vyhledávání");
			// Fragments are expected in text order and numbered from the unplaceable count: with
			// one, a, b and c get 1:, 2: and 3:.
			string poradi = string.Concat(new[] { "a.txt", "b.txt", "c.txt" }.Select((n, i) =>
				(nezaraditelnych + i) + ": " + Path.Combine(".", n) + Environment.NewLine));
			Assert.Contains("pořadí fragmentů" + Environment.NewLine + poradi + "Nezařaditelných fragmentů:" + nezaraditelnych, vypis.Text);

			Klikni("Uložit soubor", "slozeno.txt");
			// The saved bytes must equal the whole sentence, each overlap once, with the old
			// content fully replaced.
			Assert.Equal(win1250.GetBytes(text), File.ReadAllBytes(Path.Combine(adresar, "slozeno.txt")));
		}

		[Fact]
		public void VyhledavaniBezSouboruAUlozeniBezVyhledavaniNicNedelaji()
		{
			Klikni("Spustit vyhledávání");
			Assert.Equal("", vypis.Text);

			Vyber("a.txt", "b.txt");
			Klikni("Uložit soubor", "nove.txt");
			Assert.False(File.Exists(Path.Combine(adresar, "nove.txt")));
		}

		[Fact]
		public void StejneFragmentyHledaniNezacykli()
		{
			// d has the same content as a.
			Zapis("d.txt", text.Substring(0, 40));
			Vyber("a.txt", "d.txt");
			Klikni("Spustit vyhledávání");
			Assert.Contains("Nezařaditelných fragmentů:0", vypis.Text);
		}

		[Fact]
		public void PrekryvDesetiZnakuNespojujeJedenactZnakuAno()
		{
			// a spans characters 0 to 39, so Substring(30) overlaps it by 10 characters and
			// Substring(29) by 11.
			Zapis("p.txt", text.Substring(30));
			Vyber("a.txt", "p.txt");
			Klikni("Spustit vyhledávání");
			Assert.DoesNotContain("Nalezena shoda", vypis.Text);

			Zapis("p.txt", text.Substring(29));
			Vyber("a.txt", "p.txt");
			Klikni("Spustit vyhledávání");
			Assert.Contains("Nalezena shoda", vypis.Text);
		}
	}
}
