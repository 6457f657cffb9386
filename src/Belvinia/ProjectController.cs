/*
 * Controller subclass with an empty constructor and no members of its own.
 */
using UnityEngine;

namespace Belvinia
{
    public class ProjectController : Controller
    {
	    public ProjectController()
        {
        
        }
	}
}
