/*
 * Wraps BusinessAppointmentView in a window. It creates and initializes the view on the first
 * Initialize call only and forwards callbacks to it through setters.
 */
using UnityEngine;
using System;

public class BusinessAppointmentWindow:WindowUI
{
	private BusinessAppointmentView appointmentView;

	public void Initialize (BusinessModel model, BusinessRequestModel requestModel)
	{
		if (appointmentView == null) {
			this.appointmentView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BusinessAppointmentView>("BusinessAppointmentView");
			this.appointmentView.Initialize (model, requestModel);
			SetRootUI (this.appointmentView);
		}
	}

	/// <summary>
	/// Setters do nothing before Initialize, so set the actions after it.
	/// </summary>
	public Action ActAppointment
	{
		set
		{
			if (this.appointmentView != null) {
				this.appointmentView.onAppointment = value;
			}
		}
	}
  public Action<BusinessRequestModel> ActChangeRequest
  {
    set
    {
      if (this.appointmentView != null) {
        this.appointmentView.onChangeRequest = value;
      }
    }
  }
}
