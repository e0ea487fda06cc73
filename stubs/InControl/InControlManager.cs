// Stand-in for InControl's manager component: the devices need no polling here, so it only has to exist (and be enabled).
using UnityEngine;

namespace InControl
{
	public class InControlManager : MonoBehaviour
	{
	}
}
