using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Package.SQLPackage.Tests
{
	/// <summary>
	/// Starts the program through its Main on a UI thread, runs a test's steps on the dialog once
	/// it is open, answers each modal box that opens meanwhile, and closes the dialog.
	/// </summary>
	internal class FormDriver
	{
		// The text of each message box answered, in order.
		public readonly List<string> Messages = new List<string>();
		// Answers for the Yes/No boxes, in order; when none is left, Yes.
		public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
		// Called with each open dialog that is not a message box (file dialogs).
		public Action<Form> OnDialog;

		public FormSelectDatabase Form { get; private set; }

		public static FormDriver Run(Action<FormDriver> steps, params string[] args)
		{
			FormDriver driver = new FormDriver();
			Exception error = null;
			Thread thread = new Thread(() =>
			{
				System.Windows.Forms.Timer start = new System.Windows.Forms.Timer { Interval = 50 };
				System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 50 };
				start.Tick += delegate
				{
					driver.Form = Application.OpenForms.OfType<FormSelectDatabase>().FirstOrDefault();
					if(driver.Form == null || !driver.Form.Visible)
						return;
					start.Stop();
					try
					{
						steps(driver);
					}
					catch(Exception ex)
					{
						error = ex;
					}
					answer.Stop();
					driver.Form.Close();
				};
				answer.Tick += delegate { driver.AnswerOpenDialogs(); };
				start.Start();
				answer.Start();
				typeof(PackageApplication).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
					.Invoke(null, new object[] { args });
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			if(!thread.Join(TimeSpan.FromMinutes(3)))
				throw new TimeoutException("The dialog did not close");
			if(error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
			return driver;
		}

		private void AnswerOpenDialogs()
		{
			foreach(Form open in Application.OpenForms.OfType<Form>().Where(f => f != Form && f.Visible).ToList())
			{
				if(open.GetType().Name != "MessageBoxForm")
				{
					if(OnDialog != null)
						OnDialog(open);
					continue;
				}
				string text = (string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open);
				Messages.Add(open.Text + ": " + text);
				Button[] buttons = open.Controls.OfType<Button>().ToArray();
				bool yesNo = buttons.Any(b => b.Text == "Yes");
				DialogResult result = !yesNo ? DialogResult.OK : Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Yes;
				buttons.First(b => b.Text == result.ToString()).PerformClick();
			}
		}

		/// <summary>
		/// The next file dialog gets this path typed into its name box and is opened.
		/// </summary>
		public void ChooseFile(string path)
		{
			OnDialog = dialog =>
			{
				OnDialog = null;
				Control[] controls = Walk(dialog).ToArray();
				controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
			};
		}

		private static IEnumerable<Control> Walk(Control parent)
		{
			foreach(Control child in parent.Controls)
			{
				yield return child;
				foreach(Control grandChild in Walk(child))
					yield return grandChild;
			}
		}

		public T Get<T>(string field)
		{
			return (T)typeof(FormSelectDatabase).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		public void Click(string button)
		{
			Get<Button>(button).PerformClick();
		}
	}
}
