using UnityEngine;
using DG.Tweening;

/// <summary>
/// Scans a clothe when its collider is touched, then sends the clothe into the bag.
/// </summary>
public class Scanner : MonoBehaviour
{
    public delegate void CheckClotheCallback(Clothes clothe);
    public delegate void DepositClotheCallback();

    public Transform bag;

    private CheckClotheCallback onCheckClothe;
    private DepositClotheCallback onDepositClothe;

    public void setOnCheckClothe(CheckClotheCallback onCheckClothe)
    {
        this.onCheckClothe = onCheckClothe;
    }

    public void setOnDepositClothe(DepositClotheCallback onDepositClothe)
    {
        this.onDepositClothe = onDepositClothe;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Clothes clothe = other.GetComponent<Clothes>();
        if (clothe == null)
        {
            return;
        }

        // The collider is switched off so each clothe is checked only once.
        other.enabled = false;
        onCheckClothe(clothe);

        clothe.transform.DOMove(bag.position, 0.5f).OnComplete(() => {
            Destroy(clothe.gameObject);
            onDepositClothe();
        });
    }
}
