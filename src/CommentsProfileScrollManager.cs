/*
 * Scrolls one content widget vertically instead of recycling rows, ignoring any movement that
 * would push the checked position below -0.1 or above the pack height minus the content height.
 */
using UnityEngine;
using Chui;

public class CommentsProfileScrollManager : DynamicItemManager 
{
    public AnchoredWidget content;

    public override void InformManagedItems(Vector3 movement, bool allowOverMaximum)
    {
        // The checked position subtracts sizeOfAll, which here is half the content height.
        Vector3 contentPosition = content.GetLocalPosition() + new Vector3(0, movement.y - sizeOfAll(), 0);
        if (contentPosition.y < -0.1f || contentPosition.y > getBottomContentBorder())
            return;

        content.SetLocalPosition(content.GetLocalPosition() + movement.getOnlyY());
    }

    public override bool isNotEmpty()
    {
        return content != null;
    }

    public override float sizeOfAll()
    {
        return content.Height * 0.5f;
    }

    float getBottomContentBorder()
    {
        return getSizeOfPack() - content.Height;
    }

    float getTopContentBorder()
    {
        return 0;
    }

    float getSizeOfPack()
    {
        return content.GetComponent<PetPackLayout>().getTotalHeight();
    }
}
