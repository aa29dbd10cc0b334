/*
 * Each frame places the box at the followed controller's position plus offset, and leaves it in
 * place while none is set.
 */
using UnityEngine;

public class FollowCharacterDialogBox : MonoBehaviour
{
    MagicCustomController toFollow;
    public Vector3 offset;

    public MagicCustomController ToFollow { get => toFollow; set => toFollow = value; }

    private void Update()
    {
        if (toFollow != null)
            transform.position = toFollow.transform.position + offset;

    }
}
