using System.Collections;

/// <summary>A startup step: a coroutine that SVStartupManager runs once its dependencies are done.</summary>
public delegate IEnumerator SVInitializerCoroutine();
