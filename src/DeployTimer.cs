using TrueSync;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown above an entity while it deploys: the fill runs from empty to full over the deploy time
/// and the text shows the whole seconds left. IngameUI removes it when deployment ends.
/// </summary>
public class DeployTimer : EntityFollowingUIElement
{
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Text remainingTimeTF;

    public Entity ObservedEntity { get; private set; }

    public void SetupForEntity(Entity entity)
    {
        ObservedEntity = entity;
        SetupFollowedEntity(entity);

        entity.Model.OnDeployTimeChanged += HandleDeployTimeChanged;
        entity.Model.OnPositionChanged += UpdateUIElementPosition;

        HandleDeployTimeChanged(entity.Model.CurrentDeployTime);
        UpdateUIElementPosition();
    }

    private void HandleDeployTimeChanged(FP passedTime)
    {
        float deployTime = ObservedEntity.Model.EntityConfig.DeployTime.AsFloat();
        float passed = passedTime.AsFloat();
        float progress = deployTime > 0f ? Mathf.Clamp01(passed / deployTime) : 1f;

        if (fillImage != null)
        {
            fillImage.fillAmount = progress;
        }
        if (remainingTimeTF != null)
        {
            remainingTimeTF.text = ((int)System.Math.Ceiling(Mathf.Max(0f, deployTime - passed))).ToString();
        }
    }

    private void OnDestroy()
    {
        if (ObservedEntity != null)
        {
            ObservedEntity.Model.OnDeployTimeChanged -= HandleDeployTimeChanged;
            ObservedEntity.Model.OnPositionChanged -= UpdateUIElementPosition;
        }
    }
}
