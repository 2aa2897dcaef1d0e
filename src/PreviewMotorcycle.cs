/*
 * Builds a display-only bike. Create instantiates the template's prefab and adds this component,
 * whose Awake strips every child collider and the root rigidbody. PutInPlayer then seats a rider
 * with the given weapon, suit and hat.
 */
using UnityEngine;

public class PreviewMotorcycle : MonoBehaviour
{
    public Player player;

    public static PreviewMotorcycle Create(MotorcycleTemplate template, Transform parent)
    {
        return YHUtils.Instantiate(template.prefabPath, parent).AddComponent<PreviewMotorcycle>();
    }

    void Awake()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (var c in colliders)
        {
            Object.DestroyImmediate(c);
        }

        // DestroyImmediate removes the physics parts within the same frame, before Create returns.
        Object.DestroyImmediate(gameObject.GetComponent<Rigidbody>());
    }

    public void PutInPlayer(HatTemplate hat, WeaponTemplate weapon, SuitTemplate suit)
    {
        player = Player.Create(transform);
        player.SetWeapon(weapon, 1);
        player.suit = suit;
        player.hat = hat;
    }
}
