/*
 * Shows a current/max member count with a mandatory or optional icon; icons left unassigned are
 * skipped.
 */
using UnityEngine;

public class ParadeMemberLabel : MonoBehaviour {
  [SerializeField]
  GameObject mandatoryIcon;
  [SerializeField]
  GameObject optionalIcon;
  [SerializeField]
  UILabel countLabel;

  bool isMandatory;
  int current;
  int max;

  public void Initialize(bool isMandatory, int current, int max) {
    this.isMandatory = isMandatory;
    this.max = max;

    if(mandatoryIcon != null) {
      mandatoryIcon.SetActive(isMandatory);
    }

    if(optionalIcon != null) {
      optionalIcon.SetActive(!isMandatory);
    }

    SetCurrent(current);
  }

  public void SetCurrent(int current) {
    this.current = current;
    UpdateView();
  }

  void UpdateView() {
    // A mandatory label short of its max wraps the current count in the c30000 color tag, so 2 of
    // 4 renders [c30000]2[-]/4; optional or full counts stay plain.
    if(isMandatory && current < max) {
        countLabel.text = string.Format("[c30000]{0}[-]/{1}", current, max);      
    } else {
      countLabel.text = string.Format("{0}/{1}", current, max);
    }
  }
}
