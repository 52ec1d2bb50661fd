// 各文件 using 引用的自有命名空间。它们不含任何类型：C# 中空的命名空间声明就足以让 using 通过编译。

namespace ComponentEngine.Common { }

namespace ComponentEngine.Managers { }

namespace ComponentEngine.Networks { }

namespace ComponentEngine.Guides { }

namespace player { }

namespace ResoureManagerV1_0 { }

namespace MySListTool { }

namespace Common { }
