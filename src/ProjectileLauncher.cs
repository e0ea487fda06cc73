using UnityEngine;

/// <summary>
/// While its input fires, spawns its projectile prefab through the NetworkPool every fireInterval
/// seconds, along this transform's right axis, and makes the shooting player responsible for it.
/// </summary>
public class ProjectileLauncher : MonoBehaviour {
	public GameObject prefab;
	public float fireInterval = 0.25f;
	private float cooldown;

	public ProjectileLauncherInput Input { get; set; }

	void Update () {
		if (cooldown > 0)
			cooldown -= Time.deltaTime;
		var input = Input;
		if (input == null || !input.Fire || cooldown > 0 || Time.timeScale == 0)
			return;
		// Only the peer that owns the input shoots; the pool shows the shot to the others.
		var shooter = ((Component)input).gameObject;
		var shooterView = shooter.GetComponent <NetworkView>();
		if (!NetworkUtility.Offline && shooterView != null && !shooterView.isMine)
			return;
		cooldown = fireInterval;

		var t = transform;
		Vector2 direction = t.right;
		var projectile = NetworkPool.Spawn (prefab, t.position, Quaternion.Euler (0, 0, Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg));
		var damager = projectile.GetComponent <DamageOtherOnCollision>();
		// Enemies' inputs belong to no player, so their shots award nobody.
		if (damager == null || shooter.GetComponent <Player>() == null)
			return;
		damager.SetResponsiblePlayer (shooter);
		if (!NetworkUtility.Offline)
			projectile.GetComponent <NetworkView>().RPC ("SetResponsiblePlayer", RPCMode.Others, shooterView.viewID);
	}
}
