namespace PocketTimeCard {
	/// <summary>
	/// Represents a daily (time card) "task" structure.
	/// </summary>
	public class TaskListItem {

		int m_taskID;
		
		string m_description;

		string m_charge;

		string m_category;

		/// <summary>
		/// Begin, end and elapsed times are kept as text exactly as given; nothing here parses or
		/// checks them.
		/// </summary>
		string m_begin_time;

		string m_end_time;

		string m_elapsed_time;

		/* Flag for whether span should be displayed */
		bool m_ShowTimeSpan;

		/* True if multiple TimeCards exist for this task for this day. */
		bool m_bMultipleTimes;

		/* Flag for whether task is active (Online edits) or not (Offline) */
		bool m_bActiveTask;

    public int TaskID {
			get { return m_taskID; }
      set { m_taskID=value; }
    }

    public string Description {
      get { return m_description; }
      set { m_description = value; }
    }

		public string Charge {
      get { return m_charge; }
      set { m_charge = value; }
    }

		public string Category {
      get { return m_category; }
      set { m_category = value; }
    }

		public string BeginTime {
			get { return m_begin_time; }
			set { m_begin_time = value; }
    
		}

		public string EndTime {
			get { return m_end_time; }
			set { m_end_time = value; }
		}

		public string ElapsedTime {
			get { return m_elapsed_time; }
			set { m_elapsed_time = value; }
		}

		public bool ShowTimeSpan {
			get { return m_ShowTimeSpan; }
			set { m_ShowTimeSpan = value; }
		}

		public bool  MultipleTimes {
			get { return m_bMultipleTimes; }
			set { m_bMultipleTimes = value; }
		}

		public bool  ActiveTask {
			get { return m_bActiveTask; }
			set { m_bActiveTask = value; }
		}



		/// <summary>
		/// Parameters share the field names, so the this-qualified property setters do the storing.
		/// No argument is checked, so the text fields can be null.
		/// </summary>
		public TaskListItem(int m_taskID, string m_description, string m_charge, string m_category, string m_begin_time, string m_end_time, string m_elapsed_time, bool m_ShowTimeSpan, bool m_bMultipleTimes, bool m_bActiveTask ) {

			this.TaskID					= m_taskID;
			this.Description    = m_description;
			this.Charge					= m_charge;
			this.Category				= m_category;
			this.BeginTime			= m_begin_time;
			this.EndTime				= m_end_time;
			this.MultipleTimes	= m_bMultipleTimes;
			this.ElapsedTime		= m_elapsed_time;
			this.ShowTimeSpan		= m_ShowTimeSpan;
			this.MultipleTimes	= m_bMultipleTimes;
			this.ActiveTask			= m_bActiveTask;
		}


	}
}
