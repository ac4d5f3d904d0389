// Stand-in for PocketOutlook, the handheld's contacts, calendar and tasks store. Its items come
// from the plain text file PocketOutlook.txt in the working folder, one item a line:
//   contact|FirstName=Ann|LastName=Lee|MiddleName=K|CompanyName=Acme
//   appointment|Subject=Review|Start=12/14/2026 10:00 AM
//   task|Subject=Report|StartDate=12/1/2026|DueDate=12/20/2026|Complete=false|Body=notes
// No file is an empty store. A date that is not given is 1/1/4501, the store's "no date".
// As on the handheld, contacts are kept in name order and appointments in start order.
using System;
using System.Collections;
using System.IO;

namespace PocketOutlook
{
	public class Application : IDisposable
	{
		public const string StoreFile = "PocketOutlook.txt";
		private ArrayList m_items;

		public void Logon()
		{
			m_items = new ArrayList();
			if (!File.Exists(StoreFile))
				return;
			foreach (string sLine in File.ReadAllLines(StoreFile))
			{
				string[] sParts = sLine.Split('|');
				object item;
				switch (sParts[0].Trim().ToLower())
				{
					case "contact": item = new Contact(); break;
					case "appointment": item = new Appointment(); break;
					case "task": item = new Task(); break;
					default: continue;
				}
				for (int i = 1; i < sParts.Length; i++)
				{
					int iPos = sParts[i].IndexOf('=');
					System.Reflection.PropertyInfo pi = item.GetType().GetProperty(sParts[i].Substring(0, iPos).Trim());
					pi.SetValue(item, Convert.ChangeType(sParts[i].Substring(iPos + 1).Trim(), pi.PropertyType), null);
				}
				m_items.Add(item);
			}
		}

		public void Logoff()
		{
			m_items = null;
		}

		public void Dispose()
		{
			m_items = null;
		}

		/// <summary>
		/// 9 is the calendar, 10 the contacts and 13 the tasks.
		/// </summary>
		public Folder GetDefaultFolder(int iFolder)
		{
			Type type = iFolder == 9 ? typeof(Appointment) : iFolder == 10 ? typeof(Contact) : typeof(Task);
			ItemCollection items = new ItemCollection(m_items.ToArray());
			items = items.Restrict(item => type.IsInstanceOfType(item));
			if (type == typeof(Appointment))
				items.Sort("[Start]", false);
			else if (type == typeof(Contact))
			{
				items.Sort("[FirstName]", false);
				items.Sort("[LastName]", false);
			}
			return new Folder(items);
		}
	}

	public class Folder
	{
		private ItemCollection m_items;

		internal Folder(ItemCollection items)
		{
			m_items = items;
		}

		public ItemCollection Items
		{
			get { return m_items; }
		}
	}

	public class Contact
	{
		public string FirstName { get; set; } = string.Empty;
		public string LastName { get; set; } = string.Empty;
		public string MiddleName { get; set; } = string.Empty;
		public string CompanyName { get; set; } = string.Empty;
	}

	public class Task
	{
		public string Subject { get; set; } = string.Empty;
		public DateTime StartDate { get; set; } = new DateTime(4501, 1, 1);
		public DateTime DueDate { get; set; } = new DateTime(4501, 1, 1);
		public string Body { get; set; } = string.Empty;
		public bool Complete { get; set; }
	}

	public class Appointment
	{
		public string Subject { get; set; } = string.Empty;
		public DateTime Start { get; set; } = new DateTime(4501, 1, 1);
	}
}
