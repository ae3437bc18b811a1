using System;using System.Collections.Generic;using System.Linq;using System.Threading.Tasks;using UnityEngine;using UnityEngine.SceneManagement;public partial class Levels{public Levels(){}}
